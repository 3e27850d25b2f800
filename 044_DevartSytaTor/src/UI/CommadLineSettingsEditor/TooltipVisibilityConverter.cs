/*
 * Shows a tooltip only for a string that is not blank after trimming. Null, non-string and
 * whitespace-only values give Collapsed, and ConvertBack always throws.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Devart.SytaTor.UI.CommadLineSettingsEditor
{
  public class TooltipVisibilityConverter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      if (value == null)
        return (object) Visibility.Collapsed;
      return value is string ? (!string.IsNullOrEmpty((value as string).Trim()) ? (object) Visibility.Visible : (object) Visibility.Collapsed) : (object) Visibility.Collapsed;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      throw new NotSupportedException();
    }
  }
}
