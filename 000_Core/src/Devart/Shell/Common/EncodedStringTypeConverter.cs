using System;
using System.ComponentModel;
using System.Globalization;
using System.Text;

namespace Devart.Shell.Common
{
  /// <summary>
  /// Converter of a string option that is not stored as it is (071 MailOptionGroup's SMTP
  /// password): the stored form is the string's UTF-8 bytes in Base64, and the stored form
  /// converts back to the string. OptionGroup stores and reads a member through the converter
  /// that the member's [TypeConverter] names.
  /// </summary>
  public class EncodedStringTypeConverter : StringConverter
  {
    public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
    {
      return destinationType == typeof(string) || base.CanConvertTo(context, destinationType);
    }

    public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
    {
      string text = value as string;
      if (text == null)
        return base.ConvertFrom(context, culture, value);
      if (text.Length == 0)
        return string.Empty;
      return Encoding.UTF8.GetString(Convert.FromBase64String(text));
    }

    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
    {
      if (destinationType == typeof(string))
      {
        string text = value as string;
        if (text == null)
          return value == null ? string.Empty : base.ConvertTo(context, culture, value, destinationType);
        return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
      }
      return base.ConvertTo(context, culture, value, destinationType);
    }
  }
}
