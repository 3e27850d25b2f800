/*
 * Two string-based type converters: one reads a string as a Boolean, accepting an integer or a
 * Boolean literal; the other maps a newline-separated string to a list of strings and back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;

namespace Devart.SytaTor.ZalbeLia
{
  internal class IntStringTypeConverter : TypeConverter
  {
    public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
    {
      return typeof(string) == sourceType;
    }

    public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
    {
      var val = (string)value; 
      // Integers are tried first, so "0" and "5" both give true and only "-1" gives false; text
      // that is neither an integer nor a Boolean literal makes Boolean.Parse throw.
      if (Int32.TryParse(val, out int ret)) 
        return ret != -1;
      else
        return Boolean.Parse(val);      
    }
  }

  internal class ListStringTypeConverter : TypeConverter
  {
    public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
    {
      return typeof(string) == sourceType;
    }

    public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
    {
      return typeof(string) == destinationType;
    }

    public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
    {
      // Empty entries are dropped, so blank lines vanish: on Windows "a\r\n\r\nb" gives ["a",
      // "b"], and an empty string gives an empty list.
      return new List<string>(((string)value).Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries));
    }

    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
    {
      System.Text.StringBuilder sb = new System.Text.StringBuilder();
      foreach (string str in (IList<string>)value)
      {
        if (sb.Length > 0)
          sb.Append(Environment.NewLine);
        sb.Append(str);
      }
      return sb.ToString();
    }
  }
}
