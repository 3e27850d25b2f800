/*
 * Converts values held as strings to decimal using invariant-culture parsing. Every other result,
 * including the boolean, comes from parsing to decimal first and then converting with Convert, so
 * all of them share the same parse rules and errors. ToBoolean is true for any nonzero value.
 */
using System;
using System.Globalization;
using System.Data;

namespace Devart.Data
{
	internal class DecimalTypeHandler : ValueConverter
	{
		internal DecimalTypeHandler()
			: base(DbType.Decimal)
		{
		}

		internal override bool ToBoolean(object source)
		{
			return ToDecimal(source) != 0;
		}

		internal override byte ToByte(object source)
		{
			return Convert.ToByte(ToDecimal(source));
		}

		internal override decimal ToDecimal(object source)
		{
			// A non-string source throws InvalidCastException at the cast, and null throws
			// ArgumentNullException from Parse. With these styles and the invariant format,
			// "1,234.5e2" gives 123450 whatever the current culture is.
			return Decimal.Parse((string)source, NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo);
		}

		internal override double ToDouble(object source)
		{
			return Convert.ToDouble(ToDecimal(source));
		}

		internal override float ToSingle(object source)
		{
			return Convert.ToSingle(ToDecimal(source));
		}

		internal override short ToInt16(object source)
		{
			return Convert.ToInt16(ToDecimal(source));
		}

		internal override int ToInt32(object source)
		{
			// Convert rounds to the nearest integer and sends ties to the even one, so "2.5" gives
			// 2 and "3.5" gives 4. A value outside the Int32 range throws OverflowException.
			return Convert.ToInt32(ToDecimal(source));
		}

		internal override long ToInt64(object source)
		{
			return Convert.ToInt64(ToDecimal(source));
		}

		protected override object ParseValue(object value)
		{
			return ToDecimal(value);
		}
	}
}
