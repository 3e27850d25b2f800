/*
 * Converts between a list of strings and a single string holding one item per line; string is the
 * only source or target type accepted.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Text;

namespace Devart.SytaTor.ZalbeLia.Core
{
    class StringListConverter : TypeConverter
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
            // Splits on Environment.NewLine and removes empty entries, so blank lines are dropped:
            // with \r\n as the newline, "a\r\n\r\nb" gives [a, b].
            return new List<string>(((string)value).Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries));
        }
        
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            StringBuilder sb = new StringBuilder();
            // Puts Environment.NewLine between items but none after the last; an empty list gives
            // an empty string, and empty items are lost on a round trip.
            foreach (string item in (IList<string>)value)
            {
                if (sb.Length > 0)
                {
                    sb.Append(Environment.NewLine);
                }

                sb.Append(item);
            }

            return sb.ToString();
        }
    }
    
}
