/*
 * A PostgreSQL integer range over int built on RangeBase. This class overrides the hooks that give
 * infinity sentinels, the null and empty singletons, new instances, and parsing of one bound with
 * int.Parse.
 */
using System;
namespace Devart.Data.PostgreSql
{
  [Serializable]
  internal class PgSqlInt32Range : RangeBase<int>
  {
    /// <summary>
    /// Built with isNull true and returned by CreateNull, so it is the null range rather than an
    /// empty one.
    /// </summary>
    public static readonly PgSqlInt32Range Empty;
    /// <summary>
    /// Lower and upper 0 with the upper end exclusive contain no value; CreateEmpty returns it.
    /// </summary>
    public static readonly PgSqlInt32Range Zero;
    static PgSqlInt32Range()
    {
      Empty = new PgSqlInt32Range(true);
      Zero = new PgSqlInt32Range(0, 0);
    }
    /// <summary>
    /// Lower inclusive, upper exclusive: for (1, 5) Contains(1) is true and Contains(5) is false.
    /// </summary>
    public PgSqlInt32Range(int lower, int upper)
      : this(lower, true, upper, false)
    {
    }
    public PgSqlInt32Range(int lower, bool lowerInclusive, int upper, bool upperInclusive)
      : base(lower, lowerInclusive, upper, upperInclusive)
    {
    }
    internal PgSqlInt32Range(bool isNull)
      : base(isNull)
    {
    }
    /// <summary>
    /// Runs the inherited Parse on a new non-null instance and casts the result.
    /// </summary>
    public static PgSqlInt32Range Parse6(string value)
    {
      return (PgSqlInt32Range) new PgSqlInt32Range(false).Parse(value);
    }
    public override bool Contains(int value)
    {
      if (this.IsNull || this.IsEmpty())
        return false;
      // An infinite end accepts every value; otherwise the comparison is >= or <= only on an
      // inclusive end.
      if ((this.IsLowerInfinite() || (this.IsLowerInclusive() ? value >= this.GetLower() : value > this.GetLower())) && (this.IsUpperInfinite() || (this.IsUpperInclusive() ? value <= this.GetUpper() : value < this.GetUpper())))
        return true;
      return false;
    }
    /// <summary>
    /// int.MinValue and int.MaxValue stand for the infinite ends.
    /// </summary>
    protected override int GetLowerInfinityValue()
    {
      return int.MinValue;
    }
    protected override int GetUpperInfinityValue()
    {
      return int.MaxValue;
    }
    protected override RangeBase<int> CreateNull()
    {
      return Empty;
    }
    protected override RangeBase<int> CreateEmpty()
    {
      return Zero;
    }
    protected override int ParseValue(string value)
    {
      // Uses int.Parse with the current culture and throws on text that is not an integer.
      return int.Parse(value);
    }
    protected override RangeBase<int> CreateRange(int lower, bool lowerInclusive, int upper, bool upperInclusive)
    {
      return new PgSqlInt32Range(lower, lowerInclusive, upper, upperInclusive);
    }
  }
}
