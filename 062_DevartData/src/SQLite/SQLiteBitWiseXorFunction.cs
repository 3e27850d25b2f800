/*
 * Implements the two-argument SQL function BitWiseXor with the same NULL, int and long rules as
 * the other bitwise functions, turning any conversion failure into NULL.
 */
using System;

namespace Devart.Data.SQLite
{
  internal class SQLiteBitWiseXorFunction : SQLiteScalarFunction<object, object, object>
  {
    public SQLiteBitWiseXorFunction()
      : base("BitWiseXor")
    {
    }

    protected override object Execute(object arg1, object arg2, SQLiteConnection connection)
    {
      if (DateTimeFuncConverter.IsNull(arg1) || DateTimeFuncConverter.IsNull(arg2))
        return DBNull.Value;
      try
      {
        if (arg1.GetType() == typeof (short) || arg1.GetType() == typeof (int))
        {
          if (arg2.GetType() == typeof (short) || arg2.GetType() == typeof (int))
          {
            int int32_1 = MathFuncConverter.ToInt32(arg1);
            int int32_2 = MathFuncConverter.ToInt32(arg2);
            return (object) (int32_1 ^ int32_2);
          }
        }
        // The long path converts each input with ToInt64.
        long int32_3 = Convert.ToInt64(arg1);
        long int32_4 = Convert.ToInt64(arg2);
        // E.g. long 5 with int 3 gives long 6 here, while int 5 with int 3 gives int 6 above.
        return (object) (int32_3 ^ int32_4);
      }
      catch
      {
        return DBNull.Value;
      }
    }
  }
}
