/*
 * A one-way converter that shows an element only for strings with visible characters. Null,
 * non-string values, empty strings and whitespace-only strings all give Collapsed.
 */
using System.Windows.Data;
using System.Windows;
using System;
using System.Globalization;

namespace Devart.SytaTor.UI
{
    /// <summary>
    /// Returns Visibility.Visible for string if the string is not empty
    /// </summary>
    internal class StringToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null) return System.Windows.Visibility.Collapsed;
            // Trims before the empty check, so "  " collapses while " a " is Visible.
            if (value is string) return string.IsNullOrEmpty((value as string).Trim()) ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
            return System.Windows.Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Conversion back is not supported, so bindings that use this must be one-way.
            throw new NotSupportedException();
        }
    }
}
