/*
 * Implements the one-argument aggregate StDev. Step converts each non-NULL value to double and
 * appends it to an ArrayList, created when none exists yet. Complete passes the collected values
 * to MathFuncConverter.Deviation with false. A group with no non-NULL values, or a failing
 * computation, returns NULL.
 */
using System;
using System.Collections;

namespace Devart.Data.SQLite
{
  internal class SQLiteStDevFunction : SQLiteAggregateFunction
  {
    public SQLiteStDevFunction()
      : base("StDev", 1)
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
        return (object) MathFuncConverter.Deviation(array, false);
      }
      catch
      {
        return DBNull.Value;
      }
    }
  }
}
