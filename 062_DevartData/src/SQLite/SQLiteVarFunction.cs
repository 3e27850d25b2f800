/*
 * Implements the one-argument aggregate Var. Each non-NULL value is converted to double and
 * collected in an ArrayList made on first use. Complete passes the values to
 * MathFuncConverter.Variance with false. An all-NULL group, or any exception while computing,
 * returns NULL.
 */
using System;
using System.Collections;

namespace Devart.Data.SQLite
{
  internal class SQLiteVarFunction : SQLiteAggregateFunction
  {
    public SQLiteVarFunction()
      : base("Var", 1)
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
        return (object) MathFuncConverter.Variance(array, false);
      }
      catch
      {
        return DBNull.Value;
      }
    }
  }
}
