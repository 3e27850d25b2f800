/*
 * Provides string conversions for the MySQL value types. The constructor's MySqlType decides which
 * value type ConvertFrom builds, and subclasses such as BinaryTypeConverter add further source and
 * destination types on top.
 */
using System;
using System.ComponentModel;
using System.Data.SqlTypes;
using System.Globalization;

namespace Devart.Data.MySql
{
    internal class MySqlTypeConverter : TypeConverter
    {
        protected readonly MySqlType ConvertType;

        protected MySqlTypeConverter(MySqlType convertType)
        {
            ConvertType = convertType;
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                return true;
            }
            return base.CanConvertTo(context, destinationType);
        }

        /// <summary>
        /// MySqlDecimal and MySqlDateTime are formatted with the given culture, and other non-null
        /// values use ToString. An INullable that is null goes to the base with a null value, which
        /// yields an empty string.
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value != null)
            {
                if (value is MySqlDecimal)
                {
                    return ((MySqlDecimal)value).ToString(culture);
                }
                if (value is MySqlDateTime)
                {
                    return ((MySqlDateTime)value).ToString(culture);
                }
                if (!(value is INullable) || !((INullable)value).IsNull)
                {
                    return value.ToString();
                }
                return base.ConvertTo(context, culture, null, destinationType);
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string))
            {
                return true;
            }
            return base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // text is null for non-string input, yet the switch runs for any non-null value. A
            // non-string value therefore reaches the constructors and parsers with null text, and
            // for Decimal that makes ParseWithProvider throw ArgumentNullException.
            string text = value as string;
            if (value != null)
            {
                switch (ConvertType)
                {
                    case MySqlType.Binary:
                    case MySqlType.VarBinary:
                        return new MySqlBinary(text);
                    case MySqlType.Decimal:
                        // The culture supplies the separator, and an empty string yields
                        // MySqlDecimal.Null rather than an error.
                        return MySqlDecimal.ParseWithProvider(text, culture);
                    case MySqlType.Date:
                    case MySqlType.DateTime:
                    case MySqlType.TimeStamp:
                        return MySqlDateTime.ParseWithProvider(text, culture);
                    case MySqlType.Text:
                        return new MySqlString(text);
                }
            }
            // A null value, or a ConvertType not listed above, falls through to
            // TypeConverter.ConvertFrom, which throws NotSupportedException.
            return base.ConvertFrom(context, culture, value);
        }
    }
}
