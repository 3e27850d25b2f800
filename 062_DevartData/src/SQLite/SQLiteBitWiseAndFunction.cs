using System;

namespace Devart.Data.SQLite
{
  internal class SQLiteBitWiseAndFunction : SQLiteScalarFunction<object, object, object>
  {
    public SQLiteBitWiseAndFunction()
      : base("BitWiseAnd")
    {
    }

    /// <summary>
    /// Returns NULL if either argument is NULL or if conversion throws.
    /// </summary>
    protected override object Execute(object arg1, object arg2, SQLiteConnection connection)
    {
      if (DateTimeFuncConverter.IsNull(arg1) || DateTimeFuncConverter.IsNull(arg2))
        return DBNull.Value;
      try
      {
        // Two 16-bit or 32-bit inputs give an int result. Any other combination gives a long
        // result.
        if (arg1.GetType() == typeof (short) || arg1.GetType() == typeof (int))
        {
          if (arg2.GetType() == typeof (short) || arg2.GetType() == typeof (int))
          {
            int int32_1 = MathFuncConverter.ToInt32(arg1);
            int int32_2 = MathFuncConverter.ToInt32(arg2);
            return (object) (int) ((long) int32_1 & (long) int32_2);
          }
        }
        // Both inputs still pass through ToInt32, so the long result only holds values that fit in
        // 32 bits.
        long int32_3 = (long) MathFuncConverter.ToInt32(arg1);
        long int32_4 = (long) MathFuncConverter.ToInt32(arg2);
        return (object) (int32_3 & int32_4);
      }
      catch
      {
        return DBNull.Value;
      }
    }
  }
}
