/*
 * Gives aggregate functions per-group state across native step and final callbacks.
 * SQLiteFunctionBase keeps a dictionary keyed by the value the connection's API returns for each
 * aggregate context. OnStep fetches or creates the entry, passes the decoded arguments to
 * InvokeStep with the state by reference, and stores what comes back. OnFinal removes the entry,
 * passes it to FinalizeResult, sets that as the SQL result, then disposes the state if it is
 * IDisposable. The generic subclasses for zero to eight arguments cast the arguments and the boxed
 * state to their type parameters.
 */
using System;
using System.Collections.Generic;

namespace Devart.Data.SQLite
{
	internal abstract class SQLiteFunctionBase : SqliteFunction
	{
		/// <summary>
		/// Holds one state per running group; an entry lives from the first step of a group until
		/// its final call.
		/// </summary>
		private Dictionary<long, object> states;

		/// <summary>
		/// Called once per row of a group; the implementation may replace state, and the new value
		/// is kept for the next row.
		/// </summary>
		protected abstract void InvokeStep(object[] args, SQLiteConnection connection, ref object state);

		/// <summary>
		/// Receives null when the group had no rows; its return value becomes the function result.
		/// </summary>
		protected abstract object FinalizeResult(SQLiteConnection connection, object state);

		public SQLiteFunctionBase(int argumentCount) : this((string)null, argumentCount)
		{
		}

		public SQLiteFunctionBase(string name, int argumentCount) : base(name, argumentCount)
		{
			states = new Dictionary<long, object>(2);
		}

		internal void OnStep(SQLiteConnection connection, nint context, int argumentCount, nint arguments)
		{
			// Every step and the final call of one group that see the same aggregate-context value
			// share this key, so groups evaluated side by side in one query keep separate states.
			long key = (long)connection.GetNativeConnection().GetApi().AggregateContext(context);
			object state;

			if (!states.TryGetValue(key, out state))
			{
				state = null;
				states.Add(key, state);
			}

			// state is a local copy, and a value-type state is boxed anew on every step. The
			// result must therefore be written back to the dictionary below, or the next row would
			// start from the old value.
			InvokeStep(this.ReadArguments(connection, argumentCount, arguments), connection, ref state);
			states[key] = state;
		}

		internal void OnFinal(SQLiteConnection connection, nint context)
		{
			object state = null;
			long key = (long)connection.GetNativeConnection().GetApi().AggregateContext(context);

			// A group with no rows never reached OnStep, so no entry exists and FinalizeResult
			// receives null.
			if (states.ContainsKey(key))
			{
				state = states[key];
				states.Remove(key);
			}

			// The result is set before the state is disposed, so FinalizeResult may still read
			// from it. The entry was removed first, so the dictionary does not keep it even if
			// FinalizeResult throws.
			this.SetResult(connection, context, FinalizeResult(connection, state));
			IDisposable disposable = state as IDisposable;
			if (disposable != null)
				disposable.Dispose();
		}
	}

	/// <summary>
	/// Aggregate over no arguments: each row only calls Accumulate with the typed state.
	/// </summary>
	internal abstract class NoArgAggregate<T0> : SQLiteFunctionBase
	{
		protected abstract void Accumulate(SQLiteConnection connection, ref T0 state);

		protected abstract T0 OnFinal(SQLiteConnection connection, T0 state);

		public NoArgAggregate() : base(0)
		{
		}

		public NoArgAggregate(string name) : base(name, 0)
		{
		}

		protected sealed override void InvokeStep(object[] args, SQLiteConnection connection, ref object state)
		{
			T0 typedState;
			// The first row of a group arrives with a null state, which becomes default(T0), for
			// example 0 for int or null for a reference type.
			if (state == null)
				typedState = default(T0);
			else
				typedState = (T0)state;

			this.Accumulate(connection, ref typedState);
			// Boxes the updated value back into the shared object so OnStep can store it.
			state = (object)typedState;
		}

		/// <summary>
		/// For a value-type T0, a group with no steps gives a null state and default(T0) is
		/// passed instead.
		/// </summary>
		protected sealed override object FinalizeResult(SQLiteConnection connection, object state)
		{
			return this.OnFinal(connection, state == null ? default(T0) : (T0)state);
		}
	}

	/// <summary>
	/// Aggregate over one argument of type T0 with state of type T1. args[0] is cast directly, so
	/// the value read must already be a T0, or null when T0 is a reference type.
	/// </summary>
	internal abstract class OneArgAggregate<T0, T1> : SQLiteFunctionBase
	{
		protected abstract void Accumulate(T0 arg0, SQLiteConnection connection, ref T1 state);

		protected abstract T1 OnFinal(SQLiteConnection connection, T1 state);

		public OneArgAggregate() : base(1)
		{
		}

		public OneArgAggregate(string name) : base(name, 1)
		{
		}

		protected sealed override void InvokeStep(object[] args, SQLiteConnection connection, ref object state)
		{
			T1 typedState;
			if (state == null)
				typedState = default(T1);
			else
				typedState = (T1)state;

			this.Accumulate((T0)args[0], connection, ref typedState);
			state = (object)typedState;
		}

		protected sealed override object FinalizeResult(SQLiteConnection connection, object state)
		{
			// A group without rows gives default(T1) here, as in the no-argument form.
			return this.OnFinal(connection, state == null ? default(T1) : (T1)state);
		}
	}

	/// <summary>
	/// Same pattern with two arguments cast from args[0] and args[1] in order, and state type T2.
	/// </summary>
	internal abstract class TwoArgAggregate<T0, T1, T2> : SQLiteFunctionBase
	{
		protected abstract void Accumulate(T0 arg0, T1 arg1, SQLiteConnection connection, ref T2 state);

		protected abstract T2 OnFinal(SQLiteConnection connection, T2 state);

		public TwoArgAggregate() : base(2)
		{
		}

		public TwoArgAggregate(string name) : base(name, 2)
		{
		}

		protected sealed override void InvokeStep(object[] args, SQLiteConnection connection, ref object state)
		{
			T2 typedState;
			if (state == null)
				typedState = default(T2);
			else
				typedState = (T2)state;

			this.Accumulate((T0)args[0], (T1)args[1], connection, ref typedState);
			state = (object)typedState;
		}

		protected sealed override object FinalizeResult(SQLiteConnection connection, object state)
		{
			return this.OnFinal(connection, state == null ? default(T2) : (T2)state);
		}
	}

	/// <summary>
	/// Three-argument form with state type T3; arguments are taken from args[0] to args[2] in
	/// order.
	/// </summary>
	internal abstract class ThreeArgAggregate<T0, T1, T2, T3> : SQLiteFunctionBase
	{
		protected abstract void Accumulate(T0 arg0, T1 arg1, T2 arg2, SQLiteConnection connection, ref T3 state);

		protected abstract T3 OnFinal(SQLiteConnection connection, T3 state);

		public ThreeArgAggregate() : base(3)
		{
		}

		public ThreeArgAggregate(string name) : base(name, 3)
		{
		}

		protected sealed override void InvokeStep(object[] args, SQLiteConnection connection, ref object state)
		{
			T3 typedState;
			if (state == null)
				typedState = default(T3);
			else
				typedState = (T3)state;

			this.Accumulate((T0)args[0], (T1)args[1], (T2)args[2], connection, ref typedState);
			state = (object)typedState;
		}

		protected sealed override object FinalizeResult(SQLiteConnection connection, object state)
		{
			return this.OnFinal(connection, (T3)state);
		}
	}

	/// <summary>
	/// Four-argument form with state type T4, following the same step pattern.
	/// </summary>
	internal abstract class FourArgAggregate<T0, T1, T2, T3, T4> : SQLiteFunctionBase
	{
		protected abstract void Accumulate(T0 arg0, T1 arg1, T2 arg2, T3 arg3, SQLiteConnection connection, ref T4 state);

		protected abstract T4 OnFinal(SQLiteConnection connection, T4 state);

		public FourArgAggregate() : base(4)
		{
		}

		public FourArgAggregate(string name) : base(name, 4)
		{
		}

		protected sealed override void InvokeStep(object[] args, SQLiteConnection connection, ref object state)
		{
			T4 typedState;
			if (state == null)
				typedState = default(T4);
			else
				typedState = (T4)state;

			this.Accumulate((T0)args[0], (T1)args[1], (T2)args[2], (T3)args[3], connection, ref typedState);
			state = (object)typedState;
		}

		protected sealed override object FinalizeResult(SQLiteConnection connection, object state)
		{
			return this.OnFinal(connection, (T4)state);
		}
	}

	/// <summary>
	/// Five-argument form with state type T5.
	/// </summary>
	internal abstract class FiveArgAggregate<T0, T1, T2, T3, T4, T5> : SQLiteFunctionBase
	{
		protected abstract void Accumulate(T0 arg0, T1 arg1, T2 arg2, T3 arg3, T4 arg4, SQLiteConnection connection, ref T5 state);

		protected abstract T5 OnFinal(SQLiteConnection connection, T5 state);

		public FiveArgAggregate() : base(5)
		{
		}

		public FiveArgAggregate(string name) : base(name, 5)
		{
		}

		protected sealed override void InvokeStep(object[] args, SQLiteConnection connection, ref object state)
		{
			T5 typedState;
			if (state == null)
				typedState = default(T5);
			else
				typedState = (T5)state;

			this.Accumulate((T0)args[0], (T1)args[1], (T2)args[2], (T3)args[3], (T4)args[4], connection, ref typedState);
			state = (object)typedState;
		}

		protected sealed override object FinalizeResult(SQLiteConnection connection, object state)
		{
			return this.OnFinal(connection, (T5)state);
		}
	}

	/// <summary>
	/// Six-argument form with state type T6.
	/// </summary>
	internal abstract class SixArgAggregate<T0, T1, T2, T3, T4, T5, T6> : SQLiteFunctionBase
	{
		protected abstract void Accumulate(T0 arg0, T1 arg1, T2 arg2, T3 arg3, T4 arg4, T5 arg5, SQLiteConnection connection, ref T6 state);

		protected abstract T6 OnFinal(SQLiteConnection connection, T6 state);

		public SixArgAggregate() : base(6)
		{
		}

		public SixArgAggregate(string name) : base(name, 6)
		{
		}

		protected sealed override void InvokeStep(object[] args, SQLiteConnection connection, ref object state)
		{
			T6 typedState;
			if (state == null)
				typedState = default(T6);
			else
				typedState = (T6)state;

			this.Accumulate((T0)args[0], (T1)args[1], (T2)args[2], (T3)args[3], (T4)args[4], (T5)args[5], connection, ref typedState);
			state = (object)typedState;
		}

		protected sealed override object FinalizeResult(SQLiteConnection connection, object state)
		{
			return this.OnFinal(connection, (T6)state);
		}
	}

	/// <summary>
	/// Seven-argument form with state type T7.
	/// </summary>
	internal abstract class SevenArgAggregate<T0, T1, T2, T3, T4, T5, T6, T7> : SQLiteFunctionBase
	{
		protected abstract void Accumulate(T0 arg0, T1 arg1, T2 arg2, T3 arg3, T4 arg4, T5 arg5, T6 arg6, SQLiteConnection connection, ref T7 state);

		protected abstract T7 OnFinal(SQLiteConnection connection, T7 state);

		public SevenArgAggregate() : base(7)
		{
		}

		public SevenArgAggregate(string name) : base(name, 7)
		{
		}

		protected sealed override void InvokeStep(object[] args, SQLiteConnection connection, ref object state)
		{
			T7 typedState;
			if (state == null)
				typedState = default(T7);
			else
				typedState = (T7)state;

			this.Accumulate((T0)args[0], (T1)args[1], (T2)args[2], (T3)args[3], (T4)args[4], (T5)args[5], (T6)args[6], connection, ref typedState);
			state = (object)typedState;
		}

		protected sealed override object FinalizeResult(SQLiteConnection connection, object state)
		{
			return this.OnFinal(connection, (T7)state);
		}
	}

	/// <summary>
	/// Eight-argument form, the largest here: arguments come from args[0] to args[7] and the state
	/// is typed T8.
	/// </summary>
	internal abstract class EightArgAggregate<T0, T1, T2, T3, T4, T5, T6, T7, T8> : SQLiteFunctionBase
	{
		protected abstract void Accumulate(T0 arg0, T1 arg1, T2 arg2, T3 arg3, T4 arg4, T5 arg5, T6 arg6, T7 arg7, SQLiteConnection connection, ref T8 state);

		protected abstract T8 OnFinal(SQLiteConnection connection, T8 state);

		public EightArgAggregate() : base(8)
		{
		}

		public EightArgAggregate(string name) : base(name, 8)
		{
		}

		protected sealed override void InvokeStep(object[] args, SQLiteConnection connection, ref object state)
		{
			T8 typedState;
			if (state == null)
				typedState = default(T8);
			else
				typedState = (T8)state;

			// An args array shorter than eight elements would throw IndexOutOfRangeException here.
			this.Accumulate((T0)args[0], (T1)args[1], (T2)args[2], (T3)args[3], (T4)args[4], (T5)args[5], (T6)args[6], (T7)args[7], connection, ref typedState);
			state = (object)typedState;
		}

		protected sealed override object FinalizeResult(SQLiteConnection connection, object state)
		{
			return this.OnFinal(connection, (T8)state);
		}
	}
}
