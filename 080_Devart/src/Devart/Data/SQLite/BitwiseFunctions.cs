/*
 * Implement the SQL bitwise functions BitWiseAnd, BitWiseOr, BitWiseXor and BitWiseNot, each as a
 * class whose evaluate method receives its arguments already unpacked by its base class. Null or
 * DBNull input gives DBNull. Two short or int operands are combined as 32-bit ints, while any
 * other mix, including text, goes through ValueHelper.ToInt64 and is combined as 64-bit longs. A
 * failed conversion is caught and becomes DBNull rather than an error.
 */
using System;

namespace Devart.Data.SQLite
{
	internal class BitwiseAndFunction : BinaryFunctionBase<object, object, object>
	{
		public BitwiseAndFunction() : base("BitWiseAnd")
		{
		}

		protected override object Evaluate(object left, object right, SQLiteConnection connection)
		{
			if (DateTimeHelper.IsNull(left) || DateTimeHelper.IsNull(right))
				return DBNull.Value;
			try
			{
				// Only short and int stay 32-bit, so 6 & 3 with int operands returns int 2, while
				// a string "6" sends both operands down the long path and returns 2L.
				if ((left is short || left is int) && (right is short || right is int))
				{
					int leftInt = ValueHelper.ToInt32(left);
					int rightInt = ValueHelper.ToInt32(right);
					return leftInt & rightInt;
				}
				// ToInt64 rounds fractional input half to even, so 2.5 acts as 2 and 3.5 as 4; a
				// value outside the long range throws and ends as DBNull.
				long leftLong = ValueHelper.ToInt64(left);
				long rightLong = ValueHelper.ToInt64(right);
				return leftLong & rightLong;
			}
			catch
			{
				return DBNull.Value;
			}
		}
	}

	internal class BitwiseOrFunction : BinaryFunctionBase<object, object, object>
	{
		public BitwiseOrFunction() : base("BitWiseOr")
		{
		}

		protected override object Evaluate(object left, object right, SQLiteConnection connection)
		{
			if (DateTimeHelper.IsNull(left) || DateTimeHelper.IsNull(right))
				return DBNull.Value;
			try
			{
				if ((left is short || left is int) && (right is short || right is int))
				{
					int leftInt = ValueHelper.ToInt32(left);
					int rightInt = ValueHelper.ToInt32(right);
					return leftInt | rightInt;
				}
				long leftLong = ValueHelper.ToInt64(left);
				long rightLong = ValueHelper.ToInt64(right);
				return leftLong | rightLong;
			}
			catch
			{
				return DBNull.Value;
			}
		}
	}

	internal class BitwiseXorFunction : BinaryFunctionBase<object, object, object>
	{
		public BitwiseXorFunction() : base("BitWiseXor")
		{
		}

		protected override object Evaluate(object left, object right, SQLiteConnection connection)
		{
			if (DateTimeHelper.IsNull(left) || DateTimeHelper.IsNull(right))
				return DBNull.Value;
			try
			{
				if ((left is short || left is int) && (right is short || right is int))
				{
					int leftInt = ValueHelper.ToInt32(left);
					int rightInt = ValueHelper.ToInt32(right);
					return leftInt ^ rightInt;
				}
				long leftLong = ValueHelper.ToInt64(left);
				long rightLong = ValueHelper.ToInt64(right);
				return leftLong ^ rightLong;
			}
			catch
			{
				return DBNull.Value;
			}
		}
	}

	internal class BitwiseNotFunction : TypedScalarFunction<object, object>
	{
		public BitwiseNotFunction() : base("BitWiseNot")
		{
		}

		protected override object InvokeTyped(object value, SQLiteConnection connection)
		{
			if (DateTimeHelper.IsNull(value))
				return DBNull.Value;
			try
			{
				// The same split applies to a single operand: ~5 gives int -6 for an int input and
				// -6L on the long path.
				if (value is short || value is int)
				{
					int intValue = ValueHelper.ToInt32(value);
					return ~intValue;
				}
				long longValue = ValueHelper.ToInt64(value);
				return ~longValue;
			}
			catch
			{
				return DBNull.Value;
			}
		}
	}
}
