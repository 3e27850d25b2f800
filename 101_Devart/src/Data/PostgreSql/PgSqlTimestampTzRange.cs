/*
 * A PostgreSQL timestamp-with-time-zone range over PgSqlTimeStamp built on RangeBase. This class
 * overrides the hooks for infinity sentinels, the null and empty singletons, new instances, and
 * text conversion of one bound. Finite bounds are written as TimeStampTZ text in double quotes and
 * parsed back by trimming the quotes and converting as TimeStampTZ.
 */
using System;
using System.Text;
namespace Devart.Data.PostgreSql
{
  [Serializable]
  internal class PgSqlTimestampTzRange : RangeBase<PgSqlTimeStamp>
  {
    /// <summary>
    /// Built with isNull true and returned by CreateNull, so it is the null range.
    /// </summary>
    public static readonly PgSqlTimestampTzRange Empty;
    /// <summary>
    /// Both bounds are MinValue with the upper end exclusive, so it contains nothing; CreateEmpty
    /// returns it.
    /// </summary>
    public static readonly PgSqlTimestampTzRange Zero;
    static PgSqlTimestampTzRange()
    {
      Empty = new PgSqlTimestampTzRange(true);
      Zero = new PgSqlTimestampTzRange(PgSqlTimeStamp.MinValue, PgSqlTimeStamp.MinValue);
    }
    /// <summary>
    /// Lower inclusive, upper exclusive, the [lower, upper) form.
    /// </summary>
    public PgSqlTimestampTzRange(PgSqlTimeStamp lower, PgSqlTimeStamp upper)
      : this(lower, true, upper, false)
    {
    }
    /// <summary>
    /// Wraps finite bounds in FormatValue and is trimmed from both ends in ParseValue.
    /// </summary>
    protected char QuoteChar = '"';
    public PgSqlTimestampTzRange(PgSqlTimeStamp lower, bool lowerInclusive, PgSqlTimeStamp upper, bool upperInclusive)
      : base(lower, lowerInclusive, upper, upperInclusive)
    {
    }
    internal PgSqlTimestampTzRange(bool isNull)
      : base(isNull)
    {
    }
    /// <summary>
    /// Runs the inherited Parse on a new non-null instance and casts the result.
    /// </summary>
    public static PgSqlTimestampTzRange Parse3(string value)
    {
      return (PgSqlTimestampTzRange) new PgSqlTimestampTzRange(false).Parse(value);
    }
    public override bool Contains(PgSqlTimeStamp value)
    {
      if (this.IsNull || this.IsEmpty())
        return false;
      // Each end passes if it is infinite or the value lies on the right side, with equality
      // allowed only on an inclusive end.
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
      // Infinite bounds use TimeStamp formatting without quotes; only finite ones use TimeStampTZ
      // text inside quotes.
      if (!value.IsFinite())
        return PgSqlUtils.ParamValueToStr(Encoding.Unicode, PgSqlType.TimeStamp, (object) value, false, false);
      return this.QuoteChar.ToString() + PgSqlUtils.ParamValueToStr(Encoding.Unicode, PgSqlType.TimeStampTZ, (object) value, false, false) + this.QuoteChar.ToString();
    }
    protected override PgSqlTimeStamp ParseValue(string value)
    {
      // Only quote characters at the ends are stripped, and the rest is converted as TimeStampTZ.
      return PgSqlUtils.PgSqlTimeStampConvert(value.Trim(new char[1]{ this.QuoteChar }), PgSqlType.TimeStampTZ);
    }
    protected override RangeBase<PgSqlTimeStamp> CreateRange(PgSqlTimeStamp lower, bool lowerInclusive, PgSqlTimeStamp upper, bool upperInclusive)
    {
      return new PgSqlTimestampTzRange(lower, lowerInclusive, upper, upperInclusive);
    }
  }
}
