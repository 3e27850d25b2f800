/*
 * Converts between a string and a list of strings, one item per line, using the environment's
 * newline as the separator.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Text;

namespace Devart.SytaTor.ZalbeLia
{
    internal class StringListConverter : TypeConverter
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
            // Empty lines are dropped, so "a", an empty line and "b" joined by newlines read back
            // as two items. The value is cast to string, so a non-string value throws.
            return new List<string>(((string)value).Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries));
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            StringBuilder strBuilder = new StringBuilder();

            foreach (string str in (IList<string>)value)
            {
                // A newline goes only between items, so an empty list gives an empty string and a
                // single item gives just that item.
                if (strBuilder.Length > 0)
                    strBuilder.Append(Environment.NewLine);
                strBuilder.Append(str);
            }

            return strBuilder.ToString();
        }
    }
}
