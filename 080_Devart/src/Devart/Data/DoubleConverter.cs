/*
 * Parses string values as double with the invariant culture and derives every other result from
 * that double.
 */
using System;
using System.Data;
using System.Globalization;

namespace Devart.Data
{
    internal class DoubleConverter : ValueConverter
    {
        internal DoubleConverter() : base(DbType.Double)
        {
        }
        override internal bool ToBoolean(object value)
        {
            // Any nonzero result, NaN included, is true.
            return ToDouble(value) != 0;
        }
        override internal byte ToByte(object value)
        {
            // Convert rounds to the nearest integer with ties to even (2.5 → 2, 3.5 → 4) and
            // throws OverflowException when out of range. The other integer conversions below
            // behave the same way.
            return System.Convert.ToByte(ToDouble(value));
        }
        override internal decimal ToDecimal(object value)
        {
            return System.Convert.ToDecimal(ToDouble(value));
        }
        override internal double ToDouble(object value)
        {
            // The value is cast to string, so a value of any other type throws
            // InvalidCastException. Leading and trailing whitespace, a sign, thousands separators
            // and an exponent are allowed, so " -1,234.5 " → -1234.5.
            return double.Parse((string)value, NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo);
        }
        override internal float ToSingle(object value)
        {
            return System.Convert.ToSingle(ToDouble(value));
        }
        override internal short ToInt16(object value)
        {
            return System.Convert.ToInt16(ToDouble(value));
        }
        override internal int ToInt32(object value)
        {
            return System.Convert.ToInt32(ToDouble(value));
        }
        override internal long ToInt64(object value)
        {
            return System.Convert.ToInt64(ToDouble(value));
        }
        protected override object ParseValue(object value)
        {
            return ToDouble(value);
        }
    }
}
