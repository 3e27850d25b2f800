/*
 * Implements the one-argument aggregate VarP. Step ignores NULLs and adds each other value, as a
 * double, to an ArrayList created when none exists yet. Complete calls MathFuncConverter.Variance
 * with true. A group without non-NULL values, or a failure, yields NULL.
 */
using System;
using System.Collections;

namespace Devart.Data.SQLite
{
  internal class SQLiteVarPFunction : SQLiteAggregateFunction
  {
    public SQLiteVarPFunction()
      : base("VarP", 1)
    {
    }

    protected override void Step(object[] args, SQLiteConnection connection, ref object contextData)
    {
      if (MathFuncConverter.IsNull(args[0]))
        return;
      if (MathFuncConverter.IsNull(contextData))
        contextData = (object) new ArrayList();
      ((ArrayList) contextData).Add((object) MathFuncConverter.ToDouble(args[0]));
    }

    protected override object Complete(SQLiteConnection connection, object contextData)
    {
      if (MathFuncConverter.IsNull(contextData))
        return DBNull.Value;
      try
      {
        double[] array = (double[]) ((ArrayList) contextData).ToArray(typeof (double));
        return (object) MathFuncConverter.Variance(array, true);
      }
      catch
      {
        return DBNull.Value;
      }
    }
  }
}
