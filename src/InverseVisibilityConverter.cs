/*
 * WPF converter that shows its target when the bound value is a non-blank string and collapses it
 * for null, non-string or whitespace-only input; converting back throws.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace BraroVel
{
    public class InverseVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return string.IsNullOrWhiteSpace(value as string) ? Visibility.Collapsed : Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
