using System;
using System.Windows;
using System.Windows.Threading;

namespace GalneTor.Common.Utils {
    /// <summary>
    /// 窗口强制置顶：NeedTopMost 为 true 时，定时把窗口重新放到最上层
    /// </summary>
    public class ForceTopMost {
        public static bool NeedTopMost = true;

        public static void Start(Window window) {
            DispatcherTimer timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
            timer.Tick += (s, e) => {
                if (NeedTopMost) {
                    // 先取消再设置，窗口才会回到其它置顶窗口之上
                    window.Topmost = false;
                    window.Topmost = true;
                }
            };
            timer.Start();
        }
    }
}
