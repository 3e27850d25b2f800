/*
 * Converts a string to a bool. Any integer string gives true unless it is -1. Any other text is
 * parsed with bool.Parse, so "True" works and "yes" throws.
 */
using System;
using System.ComponentModel;

namespace Devart.SytaTor.ZalbeLia
{
    class IntStringTypeConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return typeof(string) == sourceType;
        }

        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            string val = (string)value;
            int result;
            if (int.TryParse(val, out result))
                return result != -1;
            return bool.Parse(val);
        }

    }
}
