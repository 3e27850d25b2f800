/*
 * Provides base classes for scalar SQL functions with four, five or eight typed arguments, plus
 * string and GUID functions built on the shared function bases. Each SqlFunctionN passes its
 * argument count to ScalarFunction. It unpacks the object array by position and casts each element
 * to its declared type before calling the typed Evaluate. The string functions return DBNull when
 * an input is null and otherwise apply the matching .NET string method. In the two-argument ones
 * the second argument is the text searched and the first is the value looked for. IndexOf results
 * are one-based, so 0 means not found.
 */
using System;

namespace Devart.Data.SQLite
{
  internal abstract class SqlFunction4<T0, T1, T2, T3, TResult> : ScalarFunction
  {
    protected abstract TResult Evaluate(T0 arg0, T1 arg1, T2 arg2, T3 arg3, SQLiteConnection connection);

    public SqlFunction4() : base(4) { }
    public SqlFunction4(string name) : base(name, 4) { }

    /// <summary>
    /// Sealed so subclasses implement only Evaluate. The array must hold at least four elements,
    /// and a cast throws when an element's runtime type does not match its type parameter.
    /// </summary>
    protected sealed override object ConvertValue(object[] args, SQLiteConnection connection)
    {
      return Evaluate((T0)args[0], (T1)args[1], (T2)args[2], (T3)args[3], connection);
    }
  }

  internal abstract class SqlFunction5<T0, T1, T2, T3, T4, TResult> : ScalarFunction
  {
    protected abstract TResult Evaluate(T0 arg0, T1 arg1, T2 arg2, T3 arg3, T4 arg4, SQLiteConnection connection);

    public SqlFunction5() : base(5) { }
    public SqlFunction5(string name) : base(name, 5) { }

    /// <summary>
    /// Same unpacking as the four-argument version, with five positions.
    /// </summary>
    protected sealed override object ConvertValue(object[] args, SQLiteConnection connection)
    {
      return Evaluate((T0)args[0], (T1)args[1], (T2)args[2], (T3)args[3], (T4)args[4], connection);
    }
  }

  internal abstract class SqlFunction8<T0, T1, T2, T3, T4, T5, T6, T7, TResult> : ScalarFunction
  {
    protected abstract TResult Evaluate(T0 arg0, T1 arg1, T2 arg2, T3 arg3, T4 arg4, T5 arg5, T6 arg6, T7 arg7, SQLiteConnection connection);

    public SqlFunction8() : base(8) { }
    public SqlFunction8(string name) : base(name, 8) { }

    /// <summary>
    /// Same unpacking with eight positions; args[0] through args[7] must all be present.
    /// </summary>
    protected sealed override object ConvertValue(object[] args, SQLiteConnection connection)
    {
      return Evaluate((T0)args[0], (T1)args[1], (T2)args[2], (T3)args[3], (T4)args[4], (T5)args[5], (T6)args[6], (T7)args[7], connection);
    }
  }

  #region MyFunctions
  internal class NewGuidFunction : NoArgumentFunctionBase<string>
  {
    public NewGuidFunction()
      : base("NewGuid")
    { }

    #region NoArgCalculator
    protected override string Evaluate(SQLiteConnection connection)
    {
      // Guid.ToString() gives the default hyphenated 36-character form.
      return Guid.NewGuid().ToString();
    }
    #endregion
  }

  internal class ContainsFunction : BinaryFunctionBase<string, string, object>
  {
    public ContainsFunction()
      : base("Contains")
    { }

    #region BinCalculator
    /// <summary>
    /// Order matters: Contains(x, s) asks whether s contains x. String.Contains compares ordinally
    /// and returns a boxed bool.
    /// </summary>
    protected override object Evaluate(string arg0, string arg1, SQLiteConnection connection)
    {
      if (ValueHelper.IsNull(arg0) || ValueHelper.IsNull(arg1))
        return DBNull.Value;

      return arg1.Contains(arg0);
    }
    #endregion
  }

  internal class IndexOfFunction : BinaryFunctionBase<string, string, object>
  {
    public IndexOfFunction()
      : base("IndexOf")
    { }

    #region BinCalculator
    protected override object Evaluate(string arg0, string arg1, SQLiteConnection connection)
    {
      if (ValueHelper.IsNull(arg0) || ValueHelper.IsNull(arg1))
        return DBNull.Value;

      // The zero-based .NET position is shifted by one, e.g. IndexOf('lo', 'hello') gives 3 + 1 =
      // 4, and a miss gives -1 + 1 = 0.
      return arg1.IndexOf(arg0) + 1;
    }
    #endregion
  }

  internal class IndexOfStartFunction : ThreeArgumentFunctionBase<string, string, object, object>
  {
    public IndexOfStartFunction()
      : base("IndexOf")
    { }

    #region TernaryCalculator
    /// <summary>
    /// Same name as the two-argument IndexOf; the third argument is a zero-based start offset. If
    /// the offset cannot be converted, the search starts at 0. An offset outside 0..length returns
    /// 0, as a miss does. E.g. IndexOf('l', 'hello', 3) finds index 3 and returns 4.
    /// </summary>
    protected override object Evaluate(string arg0, string arg1, object arg2, SQLiteConnection connection)
    {
      if (ValueHelper.IsNull(arg0) || ValueHelper.IsNull(arg1))
        return DBNull.Value;

      int startIndex = 0;
      if (!ValueHelper.IsNull(arg1))
      {
        try
        { startIndex = ValueHelper.ToInt32Mode(arg2, true); }
        catch
        { }
      }

      if (startIndex < 0 || startIndex > arg1.Length)
        return 0;

      return arg1.IndexOf(arg0, startIndex) + 1;
    }
    #endregion
  }

  internal class StartsWithFunction : BinaryFunctionBase<string, string, object>
  {
    public StartsWithFunction()
      : base("StartsWith")
    { }

    #region BinCalculator
    protected override object Evaluate(string arg0, string arg1, SQLiteConnection connection)
    {
      if (ValueHelper.IsNull(arg0) || ValueHelper.IsNull(arg1))
        return DBNull.Value;

      // String.StartsWith(string) compares using the current culture.
      return arg1.StartsWith(arg0);
    }
    #endregion
  }

  internal class EndsWithFunction : BinaryFunctionBase<string, string, object>
  {
    public EndsWithFunction()
      : base("EndsWith")
    { }

    #region BinCalculator
    protected override object Evaluate(string arg0, string arg1, SQLiteConnection connection)
    {
      if (ValueHelper.IsNull(arg0) || ValueHelper.IsNull(arg1))
        return DBNull.Value;

      // String.EndsWith(string) compares using the current culture, like StartsWith above.
      return arg1.EndsWith(arg0);
    }
    #endregion
  }

  internal class ReverseFunction : TypedScalarFunction<object, object>
  {
    public ReverseFunction()
      : base("Reverse")
    { }

    #region UnCalculator
    /// <summary>
    /// Any non-null value is converted to text first, so the number 123 returns the string '321'.
    /// Characters are copied from the end into a new array of the same length.
    /// </summary>
    protected override object InvokeTyped(object arg0, SQLiteConnection connection)
    {
      if (ValueHelper.IsNull(arg0))
        return DBNull.Value;

      string inStr = Convert.ToString(arg0);
      int str_len = inStr.Length;
      char[] revarr = new char[str_len];    // array to store the letters in reverse

      for (int i = 0; i < str_len; i++)
        revarr[i] = inStr[str_len - 1 - i];

      return new string(revarr);
    }
    #endregion
  }

  internal class ToLowerFunction : TypedScalarFunction<object, object>
  {
    public ToLowerFunction()
      : base("ToLower")
    { }

    #region UnCalculator
    /// <summary>
    /// Converts non-text values to their string form first; String.ToLower uses the current
    /// culture.
    /// </summary>
    protected override object InvokeTyped(object arg0, SQLiteConnection connection)
    {
      if (ValueHelper.IsNull(arg0))
        return DBNull.Value;

      string str = Convert.ToString(arg0);
      return str.ToLower();
    }
    #endregion
  }

  internal class ToUpperFunction : TypedScalarFunction<object, object>
  {
    public ToUpperFunction()
      : base("ToUpper")
    { }

    #region UnCalculator
    /// <summary>
    /// Converts to text first; String.ToUpper uses the current culture.
    /// </summary>
    protected override object InvokeTyped(object arg0, SQLiteConnection connection)
    {
      if (ValueHelper.IsNull(arg0))
        return DBNull.Value;

      string str = Convert.ToString(arg0);
      return str.ToUpper();
    }
    #endregion
  }
  #endregion 
}
