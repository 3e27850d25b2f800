/*
 * Implement the VarP, StDev and StDevP aggregates. Each step appends a non-null argument, as a
 * double, to an ArrayList kept in the per-group context. The finalizer copies that list to an
 * array and passes it to ValueHelper.Variance or StandardDeviation with the population or sample
 * flag.
 */
using System;
using System.Collections;

namespace Devart.Data.SQLite
{
	internal class PopulationVarianceAggregate : SQLiteFunctionBase
	{
		public PopulationVarianceAggregate() : base("VarP", 1)
		{
		}

		protected override void InvokeStep(object[] args, SQLiteConnection connection, ref object context)
		{
			// Null rows are skipped, so they count neither toward the values nor toward the
			// divisor.
			if (ValueHelper.IsNull(args[0]))
				return;
			if (ValueHelper.IsNull(context))
				context = new ArrayList();
			((ArrayList)context).Add(ValueHelper.ToDouble(args[0]));
		}

		protected override object FinalizeResult(SQLiteConnection connection, object context)
		{
			if (ValueHelper.IsNull(context))
				return DBNull.Value;
			try
			{
				double[] values = (double[])((ArrayList)context).ToArray(typeof(double));
				return ValueHelper.Variance(values, true);
			}
			catch
			{
				return DBNull.Value;
			}
		}
	}

	internal class SampleStdDevAggregate : SQLiteFunctionBase
	{
		public SampleStdDevAggregate() : base("StDev", 1)
		{
		}

		protected override void InvokeStep(object[] args, SQLiteConnection connection, ref object context)
		{
			if (ValueHelper.IsNull(args[0]))
				return;
			if (ValueHelper.IsNull(context))
				context = new ArrayList();
			((ArrayList)context).Add(ValueHelper.ToDouble(args[0]));
		}

		protected override object FinalizeResult(SQLiteConnection connection, object context)
		{
			if (ValueHelper.IsNull(context))
				return DBNull.Value;
			try
			{
				double[] values = (double[])((ArrayList)context).ToArray(typeof(double));
				// Sample deviation divides by n - 1: values 2, 4, 4, 4, 5, 5, 7, 9 give sqrt(32 /
				// 7) ≈ 2.14, their population deviation is 2, and a single value gives NaN.
				return ValueHelper.StandardDeviation(values, false);
			}
			catch
			{
				return DBNull.Value;
			}
		}
	}

	internal class PopulationStdDevAggregate : SQLiteFunctionBase
	{
		public PopulationStdDevAggregate() : base("StDevP", 1)
		{
		}

		protected override void InvokeStep(object[] args, SQLiteConnection connection, ref object context)
		{
			if (ValueHelper.IsNull(args[0]))
				return;
			if (ValueHelper.IsNull(context))
				context = new ArrayList();
			((ArrayList)context).Add(ValueHelper.ToDouble(args[0]));
		}

		protected override object FinalizeResult(SQLiteConnection connection, object context)
		{
			if (ValueHelper.IsNull(context))
				return DBNull.Value;
			try
			{
				double[] values = (double[])((ArrayList)context).ToArray(typeof(double));
				return ValueHelper.StandardDeviation(values, true);
			}
			catch
			{
				return DBNull.Value;
			}
		}
	}
}
