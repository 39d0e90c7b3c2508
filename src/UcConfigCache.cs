/*
 * Keeps the user's display settings in a static key/value dictionary and turns the two color
 * entries into brushes for price text. The static constructor applies defaults through Update,
 * Serialization applies a "key:value;key:value" string, and Save posts the current entries back in
 * that format on a background task. Update needs a running WPF Application, because color keys go
 * through its dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using GalneTor.Common.Http;
using BraroVel.GalneTor.Common.Media;

namespace BraroVel {
    public class UcConfigCache {
        static UcConfigCache() {

            // Defaults pass through Update below, which also builds UpColor and DownColor from the
            // two color entries.
            DefaultDic[UcConfigField.MinField] = "1111";
            DefaultDic[UcConfigField.MinRow] = "2";
            DefaultDic[UcConfigField.MinAni] = "1";

            DefaultDic[UcConfigField.UpColor] = "#FFFF0000";
            DefaultDic[UcConfigField.DownColor] = "#FF00FF00";

            DefaultDic[UcConfigField.LISTField] = "1111";

            foreach (var item in DefaultDic) {
                Update(item.Key, item.Value);
            }

        }

        /// <summary>
        /// Gray when v is the unknown-price sentinel or current is zero; otherwise UpColor for a
        /// positive v and DownColor for zero or negative. Example: v = -0.3 with current 10 gives
        /// DownColor.
        /// </summary>
        public static Brush fontColor(double v, double current) {
            if (v == Constant.UnKnowePrice || current == 0) {
                return Brushes.Gray;
            }
            if (v > 0) {
                return UpColor;
            } else
                return DownColor;
        }
        private static SolidColorBrush _MouseEnterBrush;

        /// <summary>
        /// Created on the first call and reused after that: yellow with alpha 220.
        /// </summary>
        public static SolidColorBrush MouseEnterBrush() {
            if (_MouseEnterBrush == null) {
                Color c = Color.FromArgb(220, 255, 255, 0);
                _MouseEnterBrush = new SolidColorBrush();
                _MouseEnterBrush.Color = c;
            }
            return _MouseEnterBrush;
        }

        private static Dictionary<String, String> DefaultDic = new Dictionary<String, String>();


        private static Dictionary<String, String> ActiveDic = new Dictionary<String, String>();

        public static SolidColorBrush UpColor;

        public static SolidColorBrush DownColor;


        /// <summary>
        /// Example: entries MField=1111 and MRow=2 produce "MField:1111;MRow:2", with the trailing
        /// semicolon cut off.
        /// </summary>
        private static String Deserialization() {
            var str = string.Empty;
            foreach (var dic in ActiveDic) {
                str += String.Format("{0}:{1};", dic.Key, dic.Value);
            }
            return str.Substring(0, str.Length - 1);
        }

        /// <summary>
        /// Color keys are converted on the UI thread with Dispatcher.Invoke, which blocks the
        /// caller until the brush is built.
        /// </summary>
        public static void Update(String key, String v) {
            ActiveDic[key] = v;

            if (key.Equals(UcConfigField.UpColor)) {
                Application.Current.Dispatcher.Invoke(() => { UpColor = new RgbaColor(v).SolidColorBrush; });
                return;
            }

            if (key.Equals(UcConfigField.DownColor)) {
                Application.Current.Dispatcher.Invoke(() => { DownColor = new RgbaColor(v).SolidColorBrush; });
            }
        }

        public static String GetValue(String key) {
            return ActiveDic[key];
        }

        /// <summary>
        /// Pieces without exactly one colon are skipped, so "MRow:2;bad;UpC:#FFFF0000" updates MRow
        /// and UpC only, and a value that itself holds a colon is dropped; unknown keys are still
        /// stored.
        /// </summary>
        public static void Serialization(String content) {
            if (string.IsNullOrEmpty(content)) {
                return;
            }

            var strs = content.Split(';');

            foreach (var s in strs) {
                if (!string.IsNullOrEmpty(s.Trim())) {
                    var s1 = s.Split(':');
                    if (s1.Length == 2) {
                        Update(s1[0], s1[1]);
                    }

                }
            }
        }

        /// <summary>
        /// 保存配置信息
        /// </summary>
        public static void Save() {
            new Task(new Action(() => {
                HttpUtil.Post(APIConstant.IpRoot + APIConstant.SAVE_CONFIG, Deserialization(), null, APIConstant.DEFAULT_HEADER);
            })).Start();
        }
    }
}
