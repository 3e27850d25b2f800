/*
 * Converts between a string[] and a single string whose elements are joined by semicolons; any
 * other conversion goes to the base TypeConverter.
 */
using System;
using System.Text;
namespace Devart.Common
{
    using System.ComponentModel;
    using System.Globalization;

    internal class StringArrayConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string)) return true;

            return base.CanConvertFrom(context, sourceType);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(string)) return true;

            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // Null and the empty string both yield null rather than an empty array, so an empty
            // array written out as "" comes back as null.
            if (value == null || (value as string == "")) return null;

            if (value is string)
            {
                // Split keeps empty entries: "a;;b" gives {"a", "", "b"} and "a;" gives {"a", ""},
                // and elements containing ';' do not round-trip.
                string[] strArray = ((string)value).Split(new char[] { ';' });

                return strArray;
            }

            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) &&
                value is string[])
            {
                StringBuilder res = new StringBuilder();
                string[] arr = (string[])value;
                for (int i = 0; i < arr.Length; i++)
                {
                    string s = arr[i];

                    // The separator is added only once the builder is non-empty, so leading empty
                    // elements vanish: {"", "b"} gives "b", not ";b".
                    if (res.Length != 0) res.Append(";");

                    res.Append(s);
                }

                return res == null ? null : res.ToString();
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
