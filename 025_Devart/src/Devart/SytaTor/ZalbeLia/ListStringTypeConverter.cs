/*
 * Converts between a newline-separated string and a list of strings, in both directions.
 * ConvertFrom splits the text on Environment.NewLine, and ConvertTo joins the list back with the
 * same separator. Blank lines are dropped on the way in, so a round trip keeps only the non-empty
 * entries.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;

namespace Devart.SytaTor.ZalbeLia
{
    class ListStringTypeConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return typeof(string) == sourceType;
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return typeof(string) == destinationType;
        }

        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            string values = (string)value;
            // With RemoveEmptyEntries, "a", NewLine, NewLine, "b" gives a two-item list and no
            // empty item.
            string[] list = values.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            return new List<string>(list);
        }

        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            IList<string> list = (IList<string>)value;
            StringBuilder sb = new StringBuilder();
            foreach (var item in list)
            {
                // The separator goes only before each later item, so ["a","b"] becomes "a" NewLine
                // "b" with no newline at the end.
                if (sb.Length > 0)
                    sb.Append(Environment.NewLine);
                sb.Append(item);
            }
            return sb.ToString();
        }
    }
}
