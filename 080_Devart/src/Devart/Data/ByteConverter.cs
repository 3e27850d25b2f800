/*
 * Converts values to byte through Convert.ToByte and builds every other result from that byte, so
 * a source value that does not fit in a byte fails even when the target type is wider.
 */
using System;
using System.Data;

namespace Devart.Data
{
    internal class ByteConverter : ValueConverter
    {
        internal ByteConverter() : base(DbType.Byte)
        {
        }

        /// <summary>
        /// Any nonzero byte is true.
        /// </summary>
        override internal bool ToBoolean(object value)
        {
            return ToByte(value) != 0;
        }

        override internal byte ToByte(object value)
        {
            // Out-of-range input such as 300 throws OverflowException, and strings are parsed with
            // the current culture.
            return System.Convert.ToByte(value);
        }

        override internal decimal ToDecimal(object value)
        {
            return System.Convert.ToDecimal(ToByte(value));
        }

        override internal double ToDouble(object value)
        {
            return System.Convert.ToDouble(ToByte(value));
        }

        override internal float ToSingle(object value)
        {
            return System.Convert.ToSingle(ToByte(value));
        }

        override internal short ToInt16(object value)
        {
            return System.Convert.ToInt16(ToByte(value));
        }

        override internal int ToInt32(object value)
        {
            return System.Convert.ToInt32(ToByte(value));
        }

        override internal long ToInt64(object value)
        {
            return System.Convert.ToInt64(ToByte(value));
        }

        /// <summary>
        /// Gives the character whose code equals the byte, so 65 → 'A'.
        /// </summary>
        override internal char ToChar(object value)
        {
            return System.Convert.ToChar(ToByte(value));
        }

        protected override object ParseValue(object value)
        {
            return ToByte(value);
        }
    }
}
