/*
 * Converts values to bool and maps that result onto numbers, so every numeric conversion returns
 * only 1 or 0.
 */
using System;
using System.Data;

namespace Devart.Data
{
    internal class BooleanConverter : ValueConverter
    {
        internal BooleanConverter() : base(DbType.Boolean)
        {
        }

        /// <summary>
        /// Strings "0" and "1" are handled first because Convert.ToBoolean accepts only "True" or
        /// "False" text. Other strings such as "yes" throw FormatException, while numbers convert
        /// as nonzero → true.
        /// </summary>
        override internal bool ToBoolean(object value)
        {
            if (value is string)
            {
                if (value.ToString() == "0")
                    return false;
                if (value.ToString() == "1")
                    return true;
            }
            return System.Convert.ToBoolean(value);
        }

        /// <summary>
        /// Each numeric method follows this pattern, for example "1" → true → 1 and 0.0 → false →
        /// 0.
        /// </summary>
        override internal byte ToByte(object value)
        {
            if (!ToBoolean(value))
                return 0;
            return 1;
        }

        override internal decimal ToDecimal(object value)
        {
            if (!ToBoolean(value))
                return 0;
            return 1;
        }

        override internal double ToDouble(object value)
        {
            if (!ToBoolean(value))
                return 0;
            return 1;
        }

        override internal float ToSingle(object value)
        {
            if (!ToBoolean(value))
                return 0;
            return 1;
        }

        override internal short ToInt16(object value)
        {
            if (!ToBoolean(value))
                return 0;
            return 1;
        }

        override internal int ToInt32(object value)
        {
            if (!ToBoolean(value))
                return 0;
            return 1;
        }

        override internal long ToInt64(object value)
        {
            if (!ToBoolean(value))
                return 0;
            return 1;
        }

        /// <summary>
        /// Parsing produces a boxed bool.
        /// </summary>
        protected override object ParseValue(object value)
        {
            return ToBoolean(value);
        }
    }
}
