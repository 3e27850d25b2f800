/*
 * Converts MySqlBinary values to and from byte arrays for the component-model conversion system.
 * It adds byte[] conversions on top of the string conversions that MySqlTypeConverter provides for
 * VarBinary.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace Devart.Data.MySql
{
    internal class BinaryTypeConverter : MySqlTypeConverter
    {
        /// <summary>
        /// Passing VarBinary makes the base ConvertFrom build a MySqlBinary from strings, which
        /// gives the same result as this class's own string branch.
        /// </summary>
        public BinaryTypeConverter()
            : base(MySqlType.VarBinary)
        {
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(byte[]))
            {
                return true;
            }
            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(byte[]) && value != null)
            {
                // The cast throws InvalidCastException for any value that is not a MySqlBinary; a
                // null value skips this branch and goes to the base.
                return ((MySqlBinary)value).b();
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(byte[]))
            {
                return true;
            }
            return base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // Strings and byte arrays are handled here before the base is consulted, since the
            // base only lists strings as a source; any other value is passed to the base
            // converter.
            string text = value as string;
            if (text != null)
            {
                return new MySqlBinary(text);
            }
            byte[] bytes = value as byte[];
            if (bytes != null)
            {
                return new MySqlBinary(bytes);
            }
            return base.ConvertFrom(context, culture, value);
        }
    }
}
