/*
 * A PostgreSQL date range over PgSqlTimeStamp built on RangeBase. This class overrides RangeBase's
 * hooks for infinity values, factories for null, empty and new ranges, and text conversion of a
 * single bound. Finite bounds are written as Date text in double quotes, and parsed back by
 * trimming those quotes and converting as Date.
 */
using System;
using System.Text;
namespace Devart.Data.PostgreSql
{
  [Serializable]
  internal class PgSqlDateRange : RangeBase<PgSqlTimeStamp>
  {
    /// <summary>
    /// Built with isNull true and returned by CreateNull, so despite its name it is the null range.
    /// </summary>
    public static readonly PgSqlDateRange Empty;
    /// <summary>
    /// Lower and upper are both MinValue with the upper end exclusive, so Contains is false for
    /// every value; CreateEmpty returns it.
    /// </summary>
    public static readonly PgSqlDateRange Zero;
    static PgSqlDateRange()
    {
      Empty = new PgSqlDateRange(true);
      Zero = new PgSqlDateRange(PgSqlTimeStamp.MinValue, PgSqlTimeStamp.MinValue);
    }
    /// <summary>
    /// Lower bound inclusive and upper exclusive, the [lower, upper) form.
    /// </summary>
    public PgSqlDateRange(PgSqlTimeStamp lower, PgSqlTimeStamp upper)
      : this(lower, true, upper, false)
    {
    }
    /// <summary>
    /// Wraps finite bounds in FormatValue and is trimmed from both ends in ParseValue.
    /// </summary>
    protected char QuoteChar = '"';
    public PgSqlDateRange(PgSqlTimeStamp lower, bool lowerInclusive, PgSqlTimeStamp upper, bool upperInclusive)
      : base(lower, lowerInclusive, upper, upperInclusive)
    {
    }
    internal PgSqlDateRange(bool isNull)
      : base(isNull)
    {
    }
    /// <summary>
    /// Runs the inherited Parse on a new non-null instance and casts the result.
    /// </summary>
    public static PgSqlDateRange Parse2(string value)
    {
      return (PgSqlDateRange) new PgSqlDateRange(false).Parse(value);
    }
    public override bool Contains(PgSqlTimeStamp value)
    {
      if (this.IsNull || this.IsEmpty())
        return false;
      // Each end passes if it is infinite or the value falls on the right side, with equality
      // allowed only for an inclusive end. For [2024-01-01, 2024-01-31) the upper date itself is
      // outside.
      if ((this.IsLowerInfinite() || (this.IsLowerInclusive() ? value >= this.GetLower() : value > this.GetLower())) && (this.IsUpperInfinite() || (this.IsUpperInclusive() ? value <= this.GetUpper() : value < this.GetUpper())))
        return true;
      return false;
    }
    protected override PgSqlTimeStamp GetLowerInfinityValue()
    {
      return PgSqlTimeStamp.NegativeInfinity;
    }
    protected override PgSqlTimeStamp GetUpperInfinityValue()
    {
      return PgSqlTimeStamp.PositiveInfinity;
    }
    protected override RangeBase<PgSqlTimeStamp> CreateNull()
    {
      return Empty;
    }
    protected override RangeBase<PgSqlTimeStamp> CreateEmpty()
    {
      return Zero;
    }
    protected override string FormatValue(PgSqlTimeStamp value)
    {
      // Infinite bounds are written without quotes using TimeStamp formatting; finite ones as
      // quoted Date text.
      if (!value.IsFinite())
        return PgSqlUtils.ParamValueToStr(Encoding.Unicode, PgSqlType.TimeStamp, (object) value, false, false);
      return this.QuoteChar.ToString() + PgSqlUtils.ParamValueToStr(Encoding.Unicode, PgSqlType.Date, (object) value, false, false) + this.QuoteChar.ToString();
    }
    protected override PgSqlTimeStamp ParseValue(string value)
    {
      return PgSqlUtils.PgSqlTimeStampConvert(value.Trim(new char[1]{ this.QuoteChar }), PgSqlType.Date);
    }
    protected override RangeBase<PgSqlTimeStamp> CreateRange(PgSqlTimeStamp lower, bool lowerInclusive, PgSqlTimeStamp upper, bool upperInclusive)
    {
      return new PgSqlDateRange(lower, lowerInclusive, upper, upperInclusive);
    }
  }
}
