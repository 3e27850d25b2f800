/*
 * Implements math functions for SQL expressions: truncation, square root, trigonometry,
 * logarithms, exponent, sign and angle conversion. Each function returns DBNull when any argument
 * is null and otherwise converts its arguments with ValueHelper. When a conversion throws, the
 * argument is treated as 0 and the calculation continues. Sqrt of a negative, Acos and Asin
 * outside -1..1, and Cot of zero return DBNull. The others return whatever System.Math gives, such
 * as NaN or infinity. Truncate keeps int or long for integer input and returns decimal otherwise.
 * Sign returns an int, and the rest return double.
 */
using System;
using Devart.Data.SQLite;

namespace Devart.Data.SQLite
{
  #region Math

  internal class TruncateFunction : BinaryFunctionBase<object, object, object> 
  {
    public TruncateFunction()
      : base("Truncate")
    { 
    }

    #region BinCalculator
    /// <summary>
    /// Cuts arg0 to the number of decimal places in arg1, which is itself truncated toward zero. A
    /// negative count clears digits left of the point instead. E.g. 1234 (int) with -2 gives
    /// Truncate(12.34) * 100 = 1200.
    /// </summary>
    protected override object Evaluate(object arg0, object arg1, SQLiteConnection connection)
    {
      decimal number = 0;
      double precision = 0;
      if (ValueHelper.IsNull(arg0) || ValueHelper.IsNull(arg1))
        return DBNull.Value;

      try
      { number = ValueHelper.ToDecimal(arg0); }
      catch
      { }

      try
      { precision = Math.Truncate(ValueHelper.ToDouble(arg1)); }
      catch
      { }

      // Capping the exponent at 28 keeps the factor inside decimal range: 10^28 fits, 10^29 would
      // overflow the conversion.
      decimal decFactor = (decimal)Math.Pow(10, Math.Min(Math.Abs(precision), 28));

      // short and int inputs both come back as int. A non-negative precision leaves an integer
      // unchanged, and so does zero.
      if (arg0.GetType() == typeof(short) || arg0.GetType() == typeof(int))
      {
        if (precision >= 0 || number == 0)
          return Convert.ToInt32(arg0);
        else
          return (int)(decimal.Truncate(number / decFactor) * decFactor);
      }

      // A long is returned as long; for a negative precision the same scale-down, truncate,
      // scale-up steps apply as for int.
      if (arg0.GetType() == typeof(long))
      {
        if (precision >= 0 || number == 0)
          return (long)arg0;
        else
          return (long)(decimal.Truncate(number / decFactor) * decFactor);
      }

      // Zero of a non-integer type returns a double 0 rather than a decimal.
      if (number == 0)
        return (double)0;

      // E.g. 3.14159 with precision 2 gives 3 + Truncate(14.159) / 100 = 3.14. Only the fraction
      // is scaled, so a large factor cannot overflow.
      if (precision >= 0)
        return decimal.Truncate(number) + decimal.Truncate((number - decimal.Truncate(number)) * decFactor) / decFactor;

      // Negative precision on a non-integer input, e.g. 1234.5 with -2 gives Truncate(12.345) *
      // 100 = 1200 as a decimal.
      return decimal.Truncate(number / decFactor) * decFactor;
    }
    #endregion
  }

  internal class SqrtFunction : TypedScalarFunction<object, object>
  {
    public SqrtFunction()
      : base("Sqrt")
    {
    }

    #region UnCalculator
    /// <summary>
    /// A negative input returns DBNull instead of the NaN Math.Sqrt would give. An unconvertible
    /// value counts as 0 and gives 0.
    /// </summary>
    protected override object InvokeTyped(object arg0, SQLiteConnection connection)
    {
      if (ValueHelper.IsNull(arg0))
        return DBNull.Value;

      double num = 0;

      try
      {
        num = ValueHelper.ToDouble(arg0);
        if (num < 0)
          return DBNull.Value;
      }
      catch
      { }

      return Math.Sqrt(num);
    }
    #endregion
  }

  internal class CosFunction : TypedScalarFunction<object, object>
  {
    public CosFunction()
      : base("Cos")
    {
    }

    #region UnCalculator
    /// <summary>
    /// Arguments are in radians, as for System.Math; an unconvertible value gives Cos(0) = 1.
    /// </summary>
    protected override object InvokeTyped(object arg0, SQLiteConnection connection)
    {
      if (ValueHelper.IsNull(arg0))
        return DBNull.Value;

      double num = 0;

      try
      { num = ValueHelper.ToDouble(arg0); }
      catch
      { }

      return Math.Cos(num);
    }
    #endregion
  }

  internal class SinFunction : TypedScalarFunction<object, object>
  {
    public SinFunction()
      : base("Sin")
    { }

    #region UnCalculator
    protected override object InvokeTyped(object arg0, SQLiteConnection connection)
    {
      if (ValueHelper.IsNull(arg0))
        return DBNull.Value;

      double num = 0;

      try
      { num = ValueHelper.ToDouble(arg0); }
      catch
      { }

      return Math.Sin(num);
    }
    #endregion
  }

  internal class AcosFunction : TypedScalarFunction<object, object>
  {
    public AcosFunction()
      : base("Acos")
    { }

    #region UnCalculator
    protected override object InvokeTyped(object arg0, SQLiteConnection connection)
    {
      if (ValueHelper.IsNull(arg0))
        return DBNull.Value;

      double num = 0;

      try
      {
        num = ValueHelper.ToDouble(arg0);
        // Outside -1..1 returns DBNull rather than the NaN Math.Acos would give.
        if (num > 1 || num < -1)
          return DBNull.Value;
      }
      catch
      { }

      return Math.Acos(num);
    }
    #endregion
  }

  internal class AsinFunction : TypedScalarFunction<object, object>
  {
    public AsinFunction()
      : base("Asin")
    { }

    #region UnCalculator
    protected override object InvokeTyped(object arg0, SQLiteConnection connection)
    {
      if (ValueHelper.IsNull(arg0))
        return DBNull.Value;

      double num = 0;

      try
      {
        num = ValueHelper.ToDouble(arg0);
        // Same domain check as Acos: inputs beyond -1..1 return DBNull.
        if (num > 1 || num < -1)
          return DBNull.Value;
      }
      catch
      { }

      return Math.Asin(num);
    }
    #endregion
  }

  internal class AtanFunction : TypedScalarFunction<object, object>
  {
    public AtanFunction()
      : base("Atan")
    { }

    #region UnCalculator
    protected override object InvokeTyped(object arg0, SQLiteConnection connection)
    {
      if (ValueHelper.IsNull(arg0))
        return DBNull.Value;

      double num = 0;

      try
      { num = ValueHelper.ToDouble(arg0); }
      catch
      { }

      return Math.Atan(num);
    }
    #endregion
  }

  internal class Atan2Function : BinaryFunctionBase<object, object, object> 
  {
    public Atan2Function()
      : base("Atan2")
    { }

    #region BinCalculator

    /// <summary>
    /// The first argument is y and the second is x, matching Math.Atan2; e.g. Atan2(1, 1) gives
    /// pi/4 and Atan2(1, -1) gives 3pi/4.
    /// </summary>
    protected override object Evaluate(object arg0, object arg1, SQLiteConnection connection)
    {
      if (ValueHelper.IsNull(arg0) || ValueHelper.IsNull(arg1))
        return DBNull.Value;

      double num0 = 0;
      double num1 = 0;

      try
      { num0 = ValueHelper.ToDouble(arg0); }
      catch
      { }

      try
      { num1 = ValueHelper.ToDouble(arg1); }
      catch
      { }

      return Math.Atan2(num0, num1);
    }
    #endregion
  }

  internal class CotFunction : TypedScalarFunction<object, object>
  {
    public CotFunction()
      : base("Cot")
    { }

    #region UnCalculator
    protected override object InvokeTyped(object arg0, SQLiteConnection connection)
    {
      if (ValueHelper.IsNull(arg0))
        return DBNull.Value;

      double num = 0;

      try
      { num = ValueHelper.ToDouble(arg0); }
      catch
      { }

      // An exact 0 returns DBNull instead of the infinity cos/sin would give there.
      if (num == 0)
        return DBNull.Value;

      return (Math.Cos(num)) / (Math.Sin(num));
    }
    #endregion
  }

  internal class PiFunction : NoArgumentFunctionBase<object>
  {
    public PiFunction()
      : base("PI")
    { }

    #region NoArgCalculator
    protected override object Evaluate(SQLiteConnection connection)
    {
      // Takes no arguments and returns the double constant Math.PI.
      return Math.PI;
    }
    #endregion
  }

  internal class DegreesFunction : TypedScalarFunction<object, object>
  {
    public DegreesFunction()
      : base("Degrees")
    { }

    #region UnCalculator
    protected override object InvokeTyped(object arg0, SQLiteConnection connection)
    {
      if (ValueHelper.IsNull(arg0))
        return DBNull.Value;

      double num = 0;

      try
      { num = ValueHelper.ToDouble(arg0); }
      catch
      { }

      // Converts radians to degrees, e.g. pi gives 180.
      return (num / Math.PI) * 180;
    }
    #endregion
  }

  internal class ExpFunction : TypedScalarFunction<object, object>
  {
    public ExpFunction()
      : base("Exp")
    { }

    #region UnCalculator
    protected override object InvokeTyped(object arg0, SQLiteConnection connection)
    {
      if (ValueHelper.IsNull(arg0))
        return DBNull.Value;

      double num = 0;

      try
      { num = ValueHelper.ToDouble(arg0); }
      catch
      { }

      // Raises e to the argument; an unconvertible value gives Exp(0) = 1.
      return Math.Exp(num);
    }
    #endregion
  }

  internal class LogFunction : TypedScalarFunction<object, object>
  {
    public LogFunction()
      : base("Log")
    { }

    #region UnCalculator
    protected override object InvokeTyped(object arg0, SQLiteConnection connection)
    {
      if (ValueHelper.IsNull(arg0))
        return DBNull.Value;

      double num = 0;

      try
      { num = ValueHelper.ToDouble(arg0); }
      catch
      { }

      // Natural logarithm; as Math.Log defines, 0 gives negative infinity and a negative gives
      // NaN.
      return Math.Log(num);
    }
    #endregion
  }

  internal class LogWithBaseFunction : BinaryFunctionBase<object, object, object>
  {
    public LogWithBaseFunction()
      : base("Log")
    { }

    #region BinCalculator
    protected override object Evaluate(object arg0, object arg1, SQLiteConnection connection)
    {
      if (ValueHelper.IsNull(arg0) || ValueHelper.IsNull(arg1))
        return DBNull.Value;

      double num0 = 0;
      double num1 = 0;

      try
      { num0 = ValueHelper.ToDouble(arg0); }
      catch
      { }

      try
      { num1 = ValueHelper.ToDouble(arg1); }
      catch
      { }

      // The base comes first: Log(2, 8) passes 8 as the value and 2 as the base, giving 3.
      return Math.Log(num1, num0);
    }
    #endregion
  }

  internal class Log10Function : TypedScalarFunction<object, object>
  {
    public Log10Function()
      : base("Log10")
    { }

    #region UnCalculator
    protected override object InvokeTyped(object arg0, SQLiteConnection connection)
    {
      if (ValueHelper.IsNull(arg0))
        return DBNull.Value;

      double num = 0;

      try
      { num = ValueHelper.ToDouble(arg0); }
      catch
      { }

      // Base-10 logarithm, e.g. 1000 gives 3; 0 and negatives follow Math.Log10.
      return Math.Log10(num);
    }
    #endregion
  }

  internal class RadiansFunction : TypedScalarFunction<object, object>
  {
    public RadiansFunction()
      : base("Radians")
    { }

    #region UnCalculator
    protected override object InvokeTyped(object arg0, SQLiteConnection connection)
    {
      if (ValueHelper.IsNull(arg0))
        return DBNull.Value;

      double num = 0;

      try
      { num = ValueHelper.ToDouble(arg0); }
      catch
      { }

      // Converts degrees to radians, e.g. 180 gives pi.
      return (num * Math.PI) / 180;
    }
    #endregion
  }

  internal class SignFunction : TypedScalarFunction<object, object>
  {
    public SignFunction()
      : base("Sign")
    { }

    #region UnCalculator
    protected override object InvokeTyped(object arg0, SQLiteConnection connection)
    {
      if (ValueHelper.IsNull(arg0))
        return DBNull.Value;

      decimal num = 0;

      try
      { num = ValueHelper.ToDecimal(arg0); }
      catch
      { }

      // Converts to decimal and returns -1, 0 or 1 as an int; an unconvertible value gives 0.
      return Math.Sign(num);
    }
    #endregion
  }

  internal class TanFunction : TypedScalarFunction<object, object>
  {
    public TanFunction()
      : base("Tan")
    { }

    #region UnCalculator
    protected override object InvokeTyped(object arg0, SQLiteConnection connection)
    {
      if (ValueHelper.IsNull(arg0))
        return DBNull.Value;

      double num = 0;

      try
      { num = ValueHelper.ToDouble(arg0); }
      catch
      { }

      // Radians in, with no domain check, so the result is whatever Math.Tan returns.
      return Math.Tan(num);
    }
    #endregion
  }

  #endregion
}
