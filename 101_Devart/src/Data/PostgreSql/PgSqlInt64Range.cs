/*
 * A PostgreSQL bigint range over long built on RangeBase. This class overrides the hooks that
 * supply infinity sentinels, the null and empty singletons, new instances, and parsing of one
 * bound with long.Parse.
 */
using System;
namespace Devart.Data.PostgreSql
{
  [Serializable]
  internal class PgSqlInt64Range : RangeBase<long>
  {
    /// <summary>
    /// Built with isNull true and returned by CreateNull, so it stands for the null range.
    /// </summary>
    public static readonly PgSqlInt64Range Empty;
    /// <summary>
    /// Lower and upper 0 with the upper end exclusive contain no value; CreateEmpty returns it.
    /// </summary>
    public static readonly PgSqlInt64Range Zero;
    static PgSqlInt64Range()
    {
      Empty = new PgSqlInt64Range(true);
      Zero = new PgSqlInt64Range(0L, 0L);
    }
    /// <summary>
    /// Lower inclusive, upper exclusive: for (10, 20) Contains(19) is true and Contains(20) is
    /// false.
    /// </summary>
    public PgSqlInt64Range(long lower, long upper)
      : this(lower, true, upper, false)
    {
    }
    public PgSqlInt64Range(long lower, bool lowerInclusive, long upper, bool upperInclusive)
      : base(lower, lowerInclusive, upper, upperInclusive)
    {
    }
    internal PgSqlInt64Range(bool isNull)
      : base(isNull)
    {
    }
    /// <summary>
    /// Runs the inherited Parse on a new non-null instance and casts the result.
    /// </summary>
    public static PgSqlInt64Range Parse5(string value)
    {
      return (PgSqlInt64Range) new PgSqlInt64Range(false).Parse(value);
    }
    public override bool Contains(long value)
    {
      if (this.IsNull || this.IsEmpty())
        return false;
      // Each end passes if it is infinite or the value lies on the right side, with equality only
      // on an inclusive end.
      if ((this.IsLowerInfinite() || (this.IsLowerInclusive() ? value >= this.GetLower() : value > this.GetLower())) && (this.IsUpperInfinite() || (this.IsUpperInclusive() ? value <= this.GetUpper() : value < this.GetUpper())))
        return true;
      return false;
    }
    /// <summary>
    /// long.MinValue and long.MaxValue stand for the infinite ends.
    /// </summary>
    protected override long GetLowerInfinityValue()
    {
      return long.MinValue;
    }
    protected override long GetUpperInfinityValue()
    {
      return long.MaxValue;
    }
    protected override RangeBase<long> CreateNull()
    {
      return Empty;
    }
    protected override RangeBase<long> CreateEmpty()
    {
      return Zero;
    }
    protected override long ParseValue(string value)
    {
      // Uses long.Parse with the current culture and throws on non-integer text.
      return long.Parse(value);
    }
    protected override RangeBase<long> CreateRange(long lower, bool lowerInclusive, long upper, bool upperInclusive)
    {
      return new PgSqlInt64Range(lower, lowerInclusive, upper, upperInclusive);
    }
  }
}
