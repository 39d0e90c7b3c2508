/*
 * Builds the horizontal panel that shows one followed stock's alias, price, change and change
 * percent, and reports the width its visible cells take. A 0/1 character string selects which of
 * the four cells are shown.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;

namespace BraroVel {
    public class UiElementUtil {
        /// <summary>
        /// width is the visible cells plus the margin on both sides. Example: displayCol "1100"
        /// with margin 2 gives (50+8)+(45+8)+4 = 115.
        /// </summary>
        public static StackPanel CreateStackPanel(FollowerInfo info, String displayCol, out double width, double margin = 2) {
            var sp = new StackPanel();
            sp.Tag = info;
            sp.Name = "sp_" + info.code;
            sp.Margin = new Thickness(margin);
            sp.Orientation = System.Windows.Controls.Orientation.Horizontal;
            width = AddTextBlock(info, sp, displayCol) + margin * 2;
            return sp;
        }

        private static double AddTextBlock(FollowerInfo info, StackPanel sp, String displayCol) {
            var d = 0.0;
            // displayCol needs at least four characters; only the first four are read.
            var array = displayCol.ToCharArray();
            sp.Children.Add(CreateTextBlock(info.alias, 50, sp, info.color(), array[0] == '1', ref d));
            sp.Children.Add(CreateTextBlock(info.priceStr(), 45, sp, info.color(), array[1] == '1', ref d));
            sp.Children.Add(CreateTextBlock(info.incremenStr(), 40, sp, info.color(), array[2] == '1', ref d));
            sp.Children.Add(CreateTextBlock(info.incremenPerStr(), 45, sp, info.color(), array[3] == '1', ref d));
            return d;
        }

        /// <summary>
        /// Hidden cells are still added, but collapsed and left out of refwidth; each visible cell
        /// adds its width plus 8 for its 4-pixel left and right margins.
        /// </summary>
        private static TextBlock CreateTextBlock(String str, double width, StackPanel sp, Brush brush, Boolean display, ref double refwidth) {
            var tb = new TextBlockEx {
                FontSize = 12,
                Foreground = Brushes.LightGray,
                Margin = new Thickness(4, 1, 4, 1),
                TextAlignment = TextAlignment.Right,
                Text = str,
            };
            tb.Visibility = display ? Visibility.Visible : Visibility.Collapsed;
            tb.Foreground = brush;
            tb.Width = width;
            if (display) {
                refwidth += (width + 8);
            }

            return tb;
        }
    }
}
