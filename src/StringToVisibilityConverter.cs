/*
 * WPF converter that does the opposite of InverseVisibilityConverter: it collapses the target for
 * a non-blank string and shows it for null, non-string or whitespace-only values; converting back
 * throws.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace BraroVel
{
    public class StringToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is string str && !string.IsNullOrWhiteSpace(str))
            {
                return Visibility.Collapsed; // 非空字符串转换为 Visibility.Collapsed
            }
            else
            {
                // Any non-string value, such as a number, also reaches this branch and is shown.
                return Visibility.Visible; // 将 null 或空字符串转换为 Visibility.Visible
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
