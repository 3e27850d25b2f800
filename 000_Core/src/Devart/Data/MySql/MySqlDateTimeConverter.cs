using System;
using System.ComponentModel;
using System.Globalization;

namespace Devart.Data.MySql
{
  /// <summary>Converts a DATETIME value (MySqlDateTime) from and to its text (the property grid, designers).</summary>
  internal class MySqlDateTimeConverter : TypeConverter
  {
    public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
    {
      return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
    }

    public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
    {
      return destinationType == typeof(string) || base.CanConvertTo(context, destinationType);
    }

    public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
    {
      string text = value as string;
      if (text != null)
        return MySqlDateTime.ParseWithProvider(text.Trim(), culture ?? CultureInfo.CurrentCulture);
      return base.ConvertFrom(context, culture, value);
    }

    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
    {
      if (destinationType == typeof(string) && value is MySqlDateTime)
        return ((MySqlDateTime)value).ToString();
      return base.ConvertTo(context, culture, value, destinationType);
    }
  }
}
