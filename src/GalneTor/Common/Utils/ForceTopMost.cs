using System;
using System.Windows;
using System.Windows.Threading;

namespace GalneTor.Common.Utils {
    /// <summary>
    /// 窗口强制置顶：NeedTopMost 为 true 时窗口保持在其它窗口之上，为 false 时（弹出其它窗口期间）让开
    /// </summary>
    public class ForceTopMost {
        public static bool NeedTopMost = true;

        public static void Start(Window window) {
            DispatcherTimer timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
            timer.Tick += (s, e) => window.Topmost = NeedTopMost;
            timer.Start();
        }
    }
}
