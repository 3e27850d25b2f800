/*
 * Give scalar SQL functions with a fixed argument count (zero, two, three, six or seven) a typed
 * Evaluate method. Each base hands its count to ScalarFunction. Its sealed ConvertValue casts each
 * slot of the argument array, by position, to the type parameters and calls the subclass's
 * Evaluate with the connection. With object type arguments, which every subclass in these files
 * uses, the casts always succeed, including for null.
 */
namespace Devart.Data.SQLite
{
	internal abstract class BinaryFunctionBase<T1, T2, TResult> : ScalarFunction
	{
		protected abstract TResult Evaluate(T1 arg1, T2 arg2, SQLiteConnection connection);

		public BinaryFunctionBase() : base(2)
		{
		}

		public BinaryFunctionBase(string name) : base(name, 2)
		{
		}

		protected sealed override object ConvertValue(object[] args, SQLiteConnection connection)
		{
			// Slot order is argument order, so args[0] is the first SQL argument; an array shorter
			// than the count given to the base would throw on indexing.
			return Evaluate((T1)args[0], (T2)args[1], connection);
		}
	}

	internal abstract class ThreeArgumentFunctionBase<T1, T2, T3, TResult> : ScalarFunction
	{
		protected abstract TResult Evaluate(T1 arg1, T2 arg2, T3 arg3, SQLiteConnection connection);

		public ThreeArgumentFunctionBase() : base(3)
		{
		}

		public ThreeArgumentFunctionBase(string name) : base(name, 3)
		{
		}

		protected sealed override object ConvertValue(object[] args, SQLiteConnection connection)
		{
			return Evaluate((T1)args[0], (T2)args[1], (T3)args[2], connection);
		}
	}

	internal abstract class SixArgumentFunctionBase<T1, T2, T3, T4, T5, T6, TResult> : ScalarFunction
	{
		protected abstract TResult Evaluate(T1 arg1, T2 arg2, T3 arg3, T4 arg4, T5 arg5, T6 arg6, SQLiteConnection connection);

		public SixArgumentFunctionBase() : base(6)
		{
		}

		public SixArgumentFunctionBase(string name) : base(name, 6)
		{
		}

		protected sealed override object ConvertValue(object[] args, SQLiteConnection connection)
		{
			return Evaluate((T1)args[0], (T2)args[1], (T3)args[2], (T4)args[3], (T5)args[4], (T6)args[5], connection);
		}
	}

	internal abstract class SevenArgumentFunctionBase<T1, T2, T3, T4, T5, T6, T7, TResult> : ScalarFunction
	{
		protected abstract TResult Evaluate(T1 arg1, T2 arg2, T3 arg3, T4 arg4, T5 arg5, T6 arg6, T7 arg7, SQLiteConnection connection);

		public SevenArgumentFunctionBase() : base(7)
		{
		}

		public SevenArgumentFunctionBase(string name) : base(name, 7)
		{
		}

		protected sealed override object ConvertValue(object[] args, SQLiteConnection connection)
		{
			return Evaluate((T1)args[0], (T2)args[1], (T3)args[2], (T4)args[3], (T5)args[4], (T6)args[5], (T7)args[6], connection);
		}
	}

	internal abstract class NoArgumentFunctionBase<TResult> : ScalarFunction
	{
		protected abstract TResult Evaluate(SQLiteConnection connection);

		public NoArgumentFunctionBase() : base(0)
		{
		}

		public NoArgumentFunctionBase(string name) : base(name, 0)
		{
		}

		protected sealed override object ConvertValue(object[] args, SQLiteConnection connection)
		{
			// The argument array is ignored; only the connection is passed on.
			return Evaluate(connection);
		}
	}
}
