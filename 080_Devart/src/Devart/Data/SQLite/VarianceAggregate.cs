/*
 * Collects each non-null argument of the aggregate "Var" as a double into a list kept as the
 * group's state. At the end it returns ValueHelper.Variance of that list with false, or DBNull
 * when no value arrived or the computation throws.
 */
using System;

namespace Devart.Data.SQLite
{
	internal class VarianceAggregate : SQLiteFunctionBase
	{
		public VarianceAggregate() : base("Var", 1)
		{
		}

		protected override void InvokeStep(object[] args, SQLiteConnection connection, ref object state)
		{
			if (ValueHelper.IsNull(args[0]))
				return;

			if (ValueHelper.IsNull(state))
				state = new System.Collections.ArrayList();

			((System.Collections.ArrayList)state).Add(ValueHelper.ToDouble(args[0]));
		}

		protected override object FinalizeResult(SQLiteConnection connection, object state)
		{
			if (ValueHelper.IsNull(state))
				return System.DBNull.Value;
			try
			{
				double[] array = (double[])((System.Collections.ArrayList)state).ToArray(typeof(double));
				return ValueHelper.Variance(array, false);
			}
			catch
			{
				return System.DBNull.Value;
			}
		}
	}
}
