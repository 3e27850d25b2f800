/*
 * Implement Floor, Ceiling and Power for SQL. Integer inputs pass through unchanged, and other
 * values are converted through ValueHelper. Unlike the date functions, a failed conversion yields
 * zero instead of DBNull.
 */
using System;

namespace Devart.Data.SQLite
{
	internal class FloorFunction : TypedScalarFunction<object, object>
	{
		public FloorFunction() : base("Floor")
		{
		}

		protected override object InvokeTyped(object value, SQLiteConnection connection)
		{
			if (ValueHelper.IsNull(value))
				return DBNull.Value;
			if (value is short || value is int)
				return Convert.ToInt32(value);
			if (value is long)
				return (long)value;
			try
			{
				// Text and fractional values go through decimal, so "-2.5" gives -3; a double
				// beyond decimal's range, such as 1e30, throws and returns the double 0.
				return decimal.Floor(ValueHelper.ToDecimal(value));
			}
			catch
			{
				return 0d;
			}
		}
	}

	internal class CeilingFunction : TypedScalarFunction<object, object>
	{
		public CeilingFunction() : base("Ceiling")
		{
		}

		protected override object InvokeTyped(object value, SQLiteConnection connection)
		{
			if (ValueHelper.IsNull(value))
				return DBNull.Value;
			if (value is short || value is int)
				return Convert.ToInt32(value);
			if (value is long)
				return (long)value;
			try
			{
				return decimal.Ceiling(ValueHelper.ToDecimal(value));
			}
			catch
			{
				return 0d;
			}
		}
	}

	internal class PowerFunction : BinaryFunctionBase<object, object, object>
	{
		public PowerFunction() : base("Power")
		{
		}

		protected override object Evaluate(object number, object exponent, SQLiteConnection connection)
		{
			if (ValueHelper.IsNull(number) || ValueHelper.IsNull(exponent))
				return DBNull.Value;
			double numberValue = 0d;
			double exponentValue = 0d;
			try
			{
				numberValue = ValueHelper.ToDouble(number);
			}
			catch
			{
			}
			try
			{
				exponentValue = ValueHelper.ToDouble(exponent);
			}
			catch
			{
			}
			// An operand that cannot be converted counts as 0, so Power('abc', 2) gives 0 and
			// Power('abc', 'x') gives 1.
			return Math.Pow(numberValue, exponentValue);
		}
	}
}
