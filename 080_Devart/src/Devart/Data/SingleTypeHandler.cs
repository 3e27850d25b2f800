/*
 * Converts values held as strings to float using invariant-culture parsing. Every other result,
 * including the boolean, comes from parsing to float first and then converting with Convert, so
 * all of them share the same parse rules and carry only float precision. ToBoolean is true for any
 * nonzero value.
 */
using System;
using System.Globalization;
using System.Data;

namespace Devart.Data
{
	internal class SingleTypeHandler : ValueConverter
	{
		internal SingleTypeHandler()
			: base(DbType.Single)
		{
		}

		internal override bool ToBoolean(object source)
		{
			return ToSingle(source) != 0;
		}

		internal override byte ToByte(object source)
		{
			return Convert.ToByte(ToSingle(source));
		}

		internal override decimal ToDecimal(object source)
		{
			return Convert.ToDecimal(ToSingle(source));
		}

		internal override float ToSingle(object source)
		{
			// A non-string source throws InvalidCastException at the cast, and null throws
			// ArgumentNullException from Parse. Because of the invariant format and
			// AllowThousands, "1,234.5" parses to 1234.5 in any culture.
			return Single.Parse((string)source, NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo);
		}

		internal override double ToDouble(object source)
		{
			return Convert.ToDouble(ToSingle(source));
		}

		internal override short ToInt16(object source)
		{
			return Convert.ToInt16(ToSingle(source));
		}

		internal override int ToInt32(object source)
		{
			return Convert.ToInt32(ToSingle(source));
		}

		internal override long ToInt64(object source)
		{
			return Convert.ToInt64(ToSingle(source));
		}

		protected override object ParseValue(object value)
		{
			return ToSingle(value);
		}
	}
}
