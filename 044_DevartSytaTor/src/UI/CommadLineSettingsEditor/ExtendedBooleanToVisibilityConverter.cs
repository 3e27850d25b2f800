/*
 * Maps a bool to one of two Visibility values, which XAML can set. The defaults are Visible for
 * true and Collapsed for false. A non-bool input gives null.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Devart.SytaTor.UI.CommadLineSettingsEditor
{
  [ValueConversion(typeof (bool), typeof (Visibility))]
  public sealed class ExtendedBooleanToVisibilityConverter : IValueConverter
  {
    public Visibility TrueValue { get; set; }

    public Visibility FalseValue { get; set; }

    public ExtendedBooleanToVisibilityConverter()
    {
      this.TrueValue = Visibility.Visible;
      this.FalseValue = Visibility.Collapsed;
    }

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      if (!(value is bool))
        return (object) null;
      return !(bool) value ? (object) this.FalseValue : (object) this.TrueValue;
    }

    /// <summary>
    /// Compares against TrueValue first, so if both properties hold the same Visibility, the result
    /// is true. Any other value gives null.
    /// </summary>
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      if (object.Equals(value, (object) this.TrueValue))
        return (object) true;
      return object.Equals(value, (object) this.FalseValue) ? (object) false : (object) null;
    }
  }
}
