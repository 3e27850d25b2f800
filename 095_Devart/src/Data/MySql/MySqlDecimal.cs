using System;
using System.ComponentModel;
using System.Data.SqlTypes;
using System.Globalization;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Devart.Common;

namespace Devart.Data.MySql
{
    [TypeConverter(typeof(MySqlDecimalConverter))]
    internal struct MySqlDecimal : IComparable, INullable, IFormattable, IXmlSerializable, IConvertible
    {
        /// <summary>
        /// Null means SQL NULL. Otherwise the text is trimmed and uses "." as its point, and it may
        /// keep a sign, leading zeros or an exponent as written.
        /// </summary>
        private string stringValue;
        private const string DecimalPoint = ".";
        private const string NullText = "Null";

        public MySqlDecimal(decimal value)
        {
            stringValue = value.ToString(CultureInfo.InvariantCulture.NumberFormat);
        }

        public MySqlDecimal(double value)
        {
            stringValue = value.ToString("G", CultureInfo.InvariantCulture.NumberFormat);
        }

        public MySqlDecimal(long value)
            : this((decimal)value)
        {
        }

        public MySqlDecimal(int value)
            : this((decimal)value)
        {
        }

        /// <summary>
        /// Uses the current culture's separator. "1,5" parses under a culture whose separator is a
        /// comma, and throws under one whose separator is a dot.
        /// </summary>
        public static MySqlDecimal Parse(string value)
        {
            return ParseWithProvider(value, CultureInfo.CurrentCulture);
        }

        public static MySqlDecimal ParseWithProvider(string value, IFormatProvider provider)
        {
            // Null throws, but empty text yields the SQL NULL value rather than an error.
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }
            if (value == string.Empty)
            {
                return Null;
            }
            string separator = GetDecimalSeparator(provider);
            // Validation accepts only spaces, one sign, digits, the provider's separator and an
            // exponent, so text containing group separators makes this throw.
            if (!IsValidDecimal(value, separator))
            {
                throw new ArgumentException("Argument cannot be represented as DECIMAL value.");
            }
            MySqlDecimal result;
            // The separator becomes "." before trimming, so "  1,5 " under a comma culture is
            // stored as "1.5".
            result.stringValue = value.Replace(separator, DecimalPoint).Trim();
            return result;
        }

        internal static MySqlDecimal ParseInvariant(string value)
        {
            // Any exception from the invariant attempt, including a validation failure, triggers a
            // retry with the current culture; null still throws from the second attempt.
            try
            {
                return ParseWithProvider(value, CultureInfo.InvariantCulture);
            }
            catch
            {
                return ParseWithProvider(value, CultureInfo.CurrentCulture);
            }
        }

        public static MySqlDecimal FromDecimal(decimal value)
        {
            return new MySqlDecimal(value);
        }

        public static MySqlDecimal FromInt64(long value)
        {
            return new MySqlDecimal(value);
        }

        public static MySqlDecimal FromInt32(int value)
        {
            return new MySqlDecimal(value);
        }

        public static MySqlDecimal FromDouble(double value)
        {
            return new MySqlDecimal(value);
        }

        public double ToDoubleValue()
        {
            // The SQL NULL value throws here instead of producing a double.
            if (IsNull)
            {
                throw new ArgumentNullException("Cannot convert NULL MySqlDecimal value to System.Double.");
            }
            decimal decimalValue;
            // The exact decimal parse is tried first. Text it rejects, such as exponent forms or
            // more than 28 characters before the point, goes to double.TryParse with current
            // culture settings.
            if (TryParseDecimal(stringValue, out decimalValue))
            {
                return (double)decimalValue;
            }
            double doubleValue;
            if (double.TryParse(stringValue, out doubleValue))
            {
                return doubleValue;
            }
            throw new FormatException("Cannot convert MySqlDecimal value to System.Double.");
        }

        public static decimal ExplicitToDecimal(MySqlDecimal value)
        {
            return value.ToDecimalValue();
        }

        public static long ExplicitToInt64(MySqlDecimal value)
        {
            // Explicit decimal-to-integer casts throw OverflowException outside the target range,
            // and ToDecimalValue throws FormatException for NULL.
            return (long)value.ToDecimalValue();
        }

        public static int ExplicitToInt32(MySqlDecimal value)
        {
            return (int)value.ToDecimalValue();
        }

        public static double ExplicitToDouble(MySqlDecimal value)
        {
            return value.ToDoubleValue();
        }

        public override string ToString()
        {
            // With StrictFormat set, the stored invariant text is returned; otherwise the current
            // culture's separator replaces ".".
            if (StrictFormat)
            {
                if (!IsNull)
                {
                    return stringValue;
                }
                return NullText;
            }
            return ToString(CultureInfo.CurrentCulture.NumberFormat);
        }

        public string ToString(IFormatProvider provider)
        {
            if (IsNull)
            {
                return NullText;
            }
            // Only the separator is localised, with no grouping, rounding or padding, so "1234.5"
            // becomes "1234,5" under a comma culture.
            return stringValue.Replace(DecimalPoint, GetDecimalSeparator(provider));
        }

        public string ToString(string format, IFormatProvider formatProvider)
        {
            if (IsNull)
            {
                return NullText;
            }
            decimal decimalValue;
            // Formatting goes through System.Decimal when the text fits it; wider values are
            // handed to DecimalFormatter.a with the same format and provider.
            if (TryParseDecimal(stringValue, out decimalValue))
            {
                return decimalValue.ToString(format, formatProvider);
            }
            return DecimalFormatter.a(stringValue, format, formatProvider);
        }

        public string ToFormattedString(string format)
        {
            return ToString(format, CultureInfo.CurrentCulture);
        }

        public int CompareTo(object obj)
        {
            // Returns 1 for null and for non-MySqlDecimal arguments, even when this value is NULL.
            if (obj == null || !(obj is MySqlDecimal))
            {
                return 1;
            }
            return CompareValue((MySqlDecimal)obj);
        }

        public int CompareValue(MySqlDecimal other)
        {
            string otherText = other.stringValue;
            // Identical text returns 0 at once, and SQL NULL sorts below every non-null value.
            if (otherText == stringValue || IsNull && other.IsNull)
            {
                return 0;
            }
            if (other.IsNull && !IsNull)
            {
                return 1;
            }
            if (IsNull && !other.IsNull)
            {
                return -1;
            }
            // Opposite signs decide the result at once, so the magnitude comparison below only
            // runs when the signs match.
            bool otherNegative = otherText[0] == '-';
            bool thisNegative = stringValue[0] == '-';
            if (otherNegative && !thisNegative)
            {
                return 1;
            }
            if (thisNegative && !otherNegative)
            {
                return -1;
            }
            if (otherText[0] == '+' || otherText[0] == '-')
            {
                otherText = otherText.Substring(1);
            }
            string thisText = stringValue;
            if (stringValue[0] == '+' || stringValue[0] == '-')
            {
                thisText = stringValue.Substring(1);
            }
            // The text is split at its first '.' or ','; text without one has an empty fraction.
            string thisInteger = thisText;
            string otherInteger = otherText;
            string thisFraction = string.Empty;
            string otherFraction = string.Empty;
            int thisPoint = thisText.IndexOfAny(new char[] { '.', ',' });
            int otherPoint = otherText.IndexOfAny(new char[] { '.', ',' });
            if (thisPoint > 0)
            {
                thisInteger = thisText.Substring(0, thisPoint);
                thisFraction = thisText.Substring(thisPoint + 1, thisText.Length - thisPoint - 1);
            }
            if (otherPoint > 0)
            {
                otherInteger = otherText.Substring(0, otherPoint);
                otherFraction = otherText.Substring(otherPoint + 1, otherText.Length - otherPoint - 1);
            }
            // Integer parts compare by length and then digit by digit, and fractions compare as
            // text after trailing zeros are trimmed, so "1.50" equals "1.5". For example, "12.3"
            // against "9.99" gives 1 from the lengths alone.
            int result = CompareIntegerParts(thisInteger, otherInteger);
            if (result == 0)
            {
                result = thisFraction.TrimEnd(new char[] { '0' }).CompareTo(otherFraction.TrimEnd(new char[] { '0' }));
            }
            // When both values are negative the magnitude order flips. "-2.5" against "-10" gives
            // -1 from the integer parts and 1 after negation.
            return result * (thisNegative && otherNegative ? -1 : 1);
        }

        public override bool Equals(object other)
        {
            // Equality is by value through CompareTo, so "1.5" equals "1.50", and any argument
            // that is not a MySqlDecimal is unequal.
            return CompareTo(other) == 0;
        }

        public override int GetHashCode()
        {
            if (IsNull)
            {
                return 0;
            }
            return stringValue.GetHashCode();
        }

        /// <summary>
        /// These named comparisons all delegate to CompareValue. NULL therefore compares below any
        /// value instead of propagating NULL, and two NULLs are equal.
        /// </summary>
        public static bool Equality(MySqlDecimal left, MySqlDecimal right)
        {
            return left.CompareValue(right) == 0;
        }

        public static bool Inequality(MySqlDecimal left, MySqlDecimal right)
        {
            return left.CompareValue(right) != 0;
        }

        public static bool GreaterThan(MySqlDecimal left, MySqlDecimal right)
        {
            return left.CompareValue(right) > 0;
        }

        public static bool GreaterThanOrEqual(MySqlDecimal left, MySqlDecimal right)
        {
            return left.CompareValue(right) >= 0;
        }

        public static bool LessThan(MySqlDecimal left, MySqlDecimal right)
        {
            return left.CompareValue(right) < 0;
        }

        public static bool LessThanOrEqual(MySqlDecimal left, MySqlDecimal right)
        {
            return left.CompareValue(right) <= 0;
        }

        /// <summary>
        /// Parses the text into System.Decimal without using a culture. An optional sign, digits
        /// and one '.' or ',' are read in up to three chunks of nine digits, which are combined
        /// into the 96-bit integer, and the scale is taken from the digits after the point. It
        /// returns false for null, empty or non-digit text. For "123.45" the point sits at index 3,
        /// all the digits land in the low chunk as 12345, and the scale 6 - 3 - 1 = 2 gives 123.45.
        /// </summary>
        private static bool TryParseDecimal(string text, out decimal result)
        {
            result = default(decimal);
            if (text == null || text.Length == 0)
            {
                return false;
            }
            int length = text.Length;
            int start = 0;
            int end = length;
            bool positive;
            if (text[0] == '-')
            {
                positive = false;
                start++;
            }
            else
            {
                positive = true;
                if (text[start] == '+')
                {
                    start++;
                }
            }
            int point = -1;
            for (int i = start; i < end; i++)
            {
                if (text[i] == '.' || text[i] == ',')
                {
                    point = i;
                    break;
                }
            }
            // Beyond 28 characters after the sign, only the first 28 are kept, and these must
            // contain the point; later fraction digits are dropped, and a point exactly at the cut
            // leaves an integer. A 30-character text with its point at index 20 keeps characters 0
            // to 27 and loses two fraction digits.
            if (end - start > 28)
            {
                end = start + 28;
                if (end < point || point == -1)
                {
                    return false;
                }
                if (point == end)
                {
                    point = -1;
                }
                else if (point > end)
                {
                    return false;
                }
            }
            // The chunk boundaries sit 18 and 9 characters from the end. When the point lies at or
            // after a boundary, that boundary moves one place left, so each lower chunk still
            // holds nine digits.
            int highEnd = end - 18;
            if (highEnd <= start)
            {
                highEnd = start;
            }
            else if (point >= highEnd)
            {
                highEnd--;
            }
            int middleEnd = end - 9;
            if (middleEnd <= start)
            {
                middleEnd = start;
            }
            else if (point >= middleEnd)
            {
                middleEnd--;
            }
            uint high = 0u;
            for (int i = start; i < highEnd; i++)
            {
                // The point's own position is skipped, and any other non-digit character fails the
                // parse.
                if (i != point)
                {
                    if (text[i] < '0' || text[i] > '9')
                    {
                        return false;
                    }
                    high = high * 10u + text[i] - 48u;
                }
            }
            uint middle = 0u;
            for (int i = highEnd; i < middleEnd; i++)
            {
                if (i != point)
                {
                    if (text[i] < '0' || text[i] > '9')
                    {
                        return false;
                    }
                    middle = middle * 10u + text[i] - 48u;
                }
            }
            uint low = 0u;
            for (int i = middleEnd; i < end; i++)
            {
                if (i != point)
                {
                    if (text[i] < '0' || text[i] > '9')
                    {
                        return false;
                    }
                    low = low * 10u + text[i] - 48u;
                }
            }
            // Computes high * 10^18 + middle * 10^9 + low. The product high * 10^9 is split into
            // 32-bit words and multiplied by 10^9 again for the top words. The middle and low
            // chunks are added into the lower 64 bits, and the carry moves into hi.
            ulong product = high * 1000000000ul;
            uint productLow = (uint)product;
            product = (product >> 32) * 1000000000ul;
            uint productMiddle = (uint)product;
            int hi = (int)(product >> 32);
            product = ((ulong)middle + (ulong)productLow) * 1000000000ul + low;
            int lo = (int)product;
            product = (product >> 32) + productMiddle;
            hi += (int)(product >> 32);
            int mid = (int)product;
            int scale;
            if (point >= 0)
            {
                // The scale counts the characters from the point up to end, so fraction digits
                // dropped by the 28-character cut do not count.
                scale = end - point - 1;
            }
            else
            {
                scale = 0;
            }
            result = new decimal(lo, mid, hi, !positive, (byte)scale);
            return true;
        }

        /// <summary>
        /// Checks the text without converting it. Surrounding spaces, one sign and leading zeros
        /// are skipped, and then the digits, at most one separator and an optional exponent are
        /// counted. At most 65 digits are allowed, and at most 38 after the point unless an
        /// exponent is present. Any exception, such as one from an unparsable exponent, makes the
        /// method return false.
        /// </summary>
        private static bool IsValidDecimal(string value, string separator)
        {
            try
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                char[] chars = value.ToCharArray();
                int remaining = chars.Length;
                int position = 0;
                int maxDigits = 65;
                int maxScale = 38;
                while (remaining != 0 && chars[remaining - 1] == ' ')
                {
                    remaining--;
                }
                if (remaining == 0)
                {
                    return false;
                }
                while (chars[position] == ' ')
                {
                    position++;
                    remaining--;
                }
                if (chars[position] == '-' || chars[position] == '+')
                {
                    position++;
                    remaining--;
                }
                // Leading zeros are dropped but at least one character remains, so "000" keeps a
                // single "0" and "0.5" is scanned as ".5".
                while (remaining > 2 && chars[position] == '0')
                {
                    position++;
                    remaining--;
                }
                if (remaining == 0)
                {
                    return false;
                }
                while (remaining > 1 && chars[position] == '0')
                {
                    position++;
                    remaining--;
                }
                int index = 0;
                int pointIndex = -1;
                int exponentStart = -1;
                int exponentLength = 0;
                for (; index < remaining; index++)
                {
                    char c = chars[position];
                    position++;
                    if (c < '0' || '9' < c)
                    {
                        if (c == separator[0])
                        {
                            if (pointIndex >= 0 || exponentStart >= 0)
                            {
                                return false;
                            }
                            pointIndex = index;
                        }
                        else
                        {
                            // An 'e' or 'E' after at least one mantissa character starts the
                            // exponent and ends the digit scan; any other non-digit character
                            // fails validation.
                            if (c == 'e' || c == 'E')
                            {
                                if (index == 0)
                                {
                                    return false;
                                }
                                exponentStart = position;
                                break;
                            }
                            return false;
                        }
                    }
                }
                // The exponent may carry one sign followed only by digits; the loop reads the
                // characters left over after the mantissa.
                if (exponentStart > 0)
                {
                    if (chars[position] == '+' || chars[position] == '-')
                    {
                        position++;
                        exponentLength++;
                    }
                    while (index + 1 + exponentLength < remaining)
                    {
                        char c = chars[position];
                        position++;
                        if (c < '0' || '9' < c)
                        {
                            return false;
                        }
                        exponentLength++;
                    }
                }
                // digits counts the mantissa digits, minus one for the separator, and scale counts
                // the digits after the separator. For "  -00012.50" the scan sees "12.50": index 5
                // with the separator at 2, so 4 digits and scale 2.
                int digits = 0;
                int scale = 0;
                if (pointIndex < 0)
                {
                    digits = index;
                    scale = 0;
                }
                else
                {
                    digits = index - 1;
                    scale = digits - pointIndex;
                }
                // A positive exponent moves digits out of the scale, and any shortfall adds
                // integer digits. "1.5e3" has 2 digits and scale 1; the scale 1 - 3 = -2 then
                // becomes 4 digits with scale 0.
                if (exponentStart >= 0)
                {
                    int exponent = int.Parse(value.Substring(exponentStart, exponentLength));
                    scale -= exponent;
                    if (scale < 0)
                    {
                        digits += Math.Abs(scale);
                        scale = 0;
                    }
                }
                if (digits == 0)
                {
                    return false;
                }
                if (digits > maxDigits)
                {
                    return false;
                }
                if (scale > maxScale && exponentStart < 0)
                {
                    return false;
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// A null provider means the current culture. The separator can be longer than one
        /// character, but validation compares only its first character.
        /// </summary>
        private static string GetDecimalSeparator(IFormatProvider provider)
        {
            NumberFormatInfo numberFormat;
            if (provider == null)
            {
                numberFormat = NumberFormatInfo.GetInstance(CultureInfo.CurrentCulture);
            }
            else
            {
                numberFormat = NumberFormatInfo.GetInstance(provider);
            }
            return numberFormat.NumberDecimalSeparator;
        }

        public bool IsNull
        {
            get
            {
                return stringValue == null;
            }
        }

        public bool IsPositive()
        {
            // Empty text counts as positive. NULL has no text, so calling this on NULL throws
            // NullReferenceException.
            return stringValue.Length == 0 || !(stringValue[0] == '-');
        }

        /// <summary>
        /// Counts every digit and allows signs and separators; any other character, such as an
        /// exponent, throws FormatException. For example, "-123.45" gives 5.
        /// </summary>
        public byte GetPrecision()
        {
            byte precision = 0;
            for (int i = 0; i < stringValue.Length; i++)
            {
                if (char.IsDigit(stringValue, i))
                {
                    precision++;
                }
                else if (stringValue[i] != '+' && stringValue[i] != '-' && stringValue[i] != '.' && stringValue[i] != ',')
                {
                    throw new FormatException("Cannot parse decimal value.");
                }
            }
            return precision;
        }

        /// <summary>
        /// Counts the characters after the last '.' or ',' and includes trailing zeros, so
        /// "123.450" gives 3; text without a separator gives 0.
        /// </summary>
        public byte GetScale()
        {
            int i = stringValue.Length - 1;
            for (; i >= 0; i--)
            {
                if (stringValue[i] == '.' || stringValue[i] == ',')
                {
                    break;
                }
            }
            if (i == -1)
            {
                return 0;
            }
            return (byte)(stringValue.Length - i - 1);
        }

        /// <summary>
        /// Throws FormatException both for NULL and for text that TryParseDecimal rejects.
        /// </summary>
        public decimal ToDecimalValue()
        {
            decimal decimalValue;
            if (TryParseDecimal(stringValue, out decimalValue))
            {
                return decimalValue;
            }
            throw new FormatException("Cannot parse decimal value. Use string representation instead.");
        }

        /// <summary>
        /// Assumes there are no leading zeros: the longer digit string always ranks higher, and
        /// strings of equal length fall back to the first differing digit, so "19" against "21"
        /// gives -1.
        /// </summary>
        private int CompareIntegerParts(string left, string right)
        {
            int index = 0;
            int result = 0;
            if (left.Length > right.Length)
            {
                return 1;
            }
            if (left.Length < right.Length)
            {
                return -1;
            }
            while (index < left.Length)
            {
                result = left[index].CompareTo(right[index]);
                if (result != 0)
                {
                    break;
                }
                index++;
            }
            return result;
        }

        public TypeCode GetTypeCode()
        {
            if (IsNull)
            {
                return TypeCode.DBNull;
            }
            return TypeCode.Decimal;
        }

        bool IConvertible.ToBoolean(IFormatProvider provider)
        {
            return Convert.ToBoolean(ToDecimalValue(), provider);
        }

        byte IConvertible.ToByte(IFormatProvider provider)
        {
            return Convert.ToByte(ToDecimalValue(), provider);
        }

        char IConvertible.ToChar(IFormatProvider provider)
        {
            // Char and DateTime conversions always throw InvalidCastException, with the message
            // text looked up through ErrorMessages.a.
            throw new InvalidCastException(string.Format(provider, ErrorMessages.a("InvalidCast_FromTo"), new object[] { "MySqlDecimal", "char" }));
        }

        DateTime IConvertible.ToDateTime(IFormatProvider provider)
        {
            throw new InvalidCastException(string.Format(provider, ErrorMessages.a("InvalidCast_FromTo"), new object[] { "MySqlDecimal", "DateTime" }));
        }

        decimal IConvertible.ToDecimal(IFormatProvider provider)
        {
            return ToDecimalValue();
        }

        double IConvertible.ToDouble(IFormatProvider provider)
        {
            return ToDoubleValue();
        }

        short IConvertible.ToInt16(IFormatProvider provider)
        {
            return Convert.ToInt16(ToDecimalValue(), provider);
        }

        int IConvertible.ToInt32(IFormatProvider provider)
        {
            return Convert.ToInt32(ToDecimalValue(), provider);
        }

        long IConvertible.ToInt64(IFormatProvider provider)
        {
            return Convert.ToInt64(ToDecimalValue(), provider);
        }

        sbyte IConvertible.ToSByte(IFormatProvider provider)
        {
            return Convert.ToSByte(ToDecimalValue(), provider);
        }

        float IConvertible.ToSingle(IFormatProvider provider)
        {
            return Convert.ToSingle(ToDecimalValue(), provider);
        }

        string IConvertible.ToString(IFormatProvider provider)
        {
            // Uses the provider's separator whatever the setting of StrictFormat.
            return ToString(provider);
        }

        object IConvertible.ToType(Type conversionType, IFormatProvider provider)
        {
            return Convert.ChangeType(ToDecimalValue(), conversionType, provider);
        }

        ushort IConvertible.ToUInt16(IFormatProvider provider)
        {
            return Convert.ToUInt16(ToDecimalValue(), provider);
        }

        uint IConvertible.ToUInt32(IFormatProvider provider)
        {
            return Convert.ToUInt32(ToDecimalValue(), provider);
        }

        ulong IConvertible.ToUInt64(IFormatProvider provider)
        {
            return Convert.ToUInt64(ToDecimalValue(), provider);
        }

        XmlSchema IXmlSerializable.GetSchema()
        {
            return null;
        }

        void IXmlSerializable.ReadXml(XmlReader reader)
        {
            // When CollationHelper.a(reader) returns true, the value is left unchanged. Otherwise
            // the element text is parsed with the current culture, which matches what WriteXml
            // writes when StrictFormat is off.
            if (!global::Devart.Data.MySql.Devart.Data.MySql98838.CollationHelper.a(reader))
            {
                MySqlDecimal parsed = Parse(reader.ReadElementString());
                stringValue = parsed.stringValue;
            }
        }

        void IXmlSerializable.WriteXml(XmlWriter writer)
        {
            if (IsNull)
            {
                // For NULL, CollationHelper.a(writer) is called instead of writing any text.
                global::Devart.Data.MySql.Devart.Data.MySql98838.CollationHelper.a(writer);
                return;
            }
            writer.WriteString(ToString());
        }

        /// <summary>
        /// This field is static and writable, so one assignment changes ToString and WriteXml
        /// output for every instance and thread.
        /// </summary>
        public static bool StrictFormat = false;
        public static readonly byte MaxPrecision = 65;
        public static readonly byte MaxScale = 30;
        /// <summary>
        /// default(MySqlDecimal) has null text, which is exactly what IsNull tests.
        /// </summary>
        public static readonly MySqlDecimal Null = default(MySqlDecimal);
        /// <summary>
        /// Parses a string of nines with the current culture; it contains no separator, and it is
        /// within the 65-digit limit.
        /// </summary>
        public static readonly MySqlDecimal MaxValue = Parse("9999999999999999999999999999999999999999999999999999999999999999");
        /// <summary>
        /// Parse("") returns Null, so Empty is also a NULL value.
        /// </summary>
        public static readonly MySqlDecimal Empty = Parse("");
    }
}
