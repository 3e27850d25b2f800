/*
 * A PostgreSQL timestamp range over PgSqlTimeStamp built on RangeBase. This class overrides the
 * hooks for infinity sentinels, the null and empty singletons, new instances, and text conversion
 * of one bound. Finite bounds are written as TimeStamp text in double quotes, because that text
 * contains spaces and colons, and parsed back by trimming the quotes and converting as TimeStamp.
 */
using System;
using System.Text;
namespace Devart.Data.PostgreSql
{
  [Serializable]
  internal class PgSqlTimestampRange : RangeBase<PgSqlTimeStamp>
  {
    /// <summary>
    /// Built with isNull true and returned by CreateNull, so it is the null range.
    /// </summary>
    public static readonly PgSqlTimestampRange Empty;
    /// <summary>
    /// Both bounds are MinValue with the upper end exclusive, so no timestamp is contained;
    /// CreateEmpty returns it.
    /// </summary>
    public static readonly PgSqlTimestampRange Zero;
    static PgSqlTimestampRange()
    {
      Empty = new PgSqlTimestampRange(true);
      Zero = new PgSqlTimestampRange(PgSqlTimeStamp.MinValue, PgSqlTimeStamp.MinValue);
    }
    /// <summary>
    /// Lower inclusive, upper exclusive, the [lower, upper) form.
    /// </summary>
    public PgSqlTimestampRange(PgSqlTimeStamp lower, PgSqlTimeStamp upper)
      : this(lower, true, upper, false)
    {
    }
    /// <summary>
    /// Wraps finite bounds in FormatValue and is trimmed from both ends in ParseValue.
    /// </summary>
    protected char QuoteChar = '"';
    public PgSqlTimestampRange(PgSqlTimeStamp lower, bool lowerInclusive, PgSqlTimeStamp upper, bool upperInclusive)
      : base(lower, lowerInclusive, upper, upperInclusive)
    {
    }
    internal PgSqlTimestampRange(bool isNull)
      : base(isNull)
    {
    }
    /// <summary>
    /// Runs the inherited Parse on a new non-null instance and casts the result.
    /// </summary>
    public static PgSqlTimestampRange Parse7(string value)
    {
      return (PgSqlTimestampRange) new PgSqlTimestampRange(false).Parse(value);
    }
    public override bool Contains(PgSqlTimeStamp value)
    {
      if (this.IsNull || this.IsEmpty())
        return false;
      // Each end passes if it is infinite or the value lies on the right side, with equality only
      // on an inclusive end; in [10:00, 11:00) 11:00 itself is outside.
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
      // Infinite bounds are written unquoted; finite bounds are quoted.
      if (!value.IsFinite())
        return PgSqlUtils.ParamValueToStr(Encoding.Unicode, PgSqlType.TimeStamp, (object) value, false, false);
      return this.QuoteChar.ToString() + PgSqlUtils.ParamValueToStr(Encoding.Unicode, PgSqlType.TimeStamp, (object) value, false, false) + this.QuoteChar.ToString();
    }
    protected override PgSqlTimeStamp ParseValue(string value)
    {
      // Only quote characters at the ends are removed before conversion.
      return PgSqlUtils.PgSqlTimeStampConvert(value.Trim(new char[1]{ this.QuoteChar }), PgSqlType.TimeStamp);
    }
    protected override RangeBase<PgSqlTimeStamp> CreateRange(PgSqlTimeStamp lower, bool lowerInclusive, PgSqlTimeStamp upper, bool upperInclusive)
    {
      return new PgSqlTimestampRange(lower, lowerInclusive, upper, upperInclusive);
    }
  }
}
