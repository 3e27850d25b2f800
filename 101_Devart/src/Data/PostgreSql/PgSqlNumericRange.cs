/*
 * A PostgreSQL numeric range over decimal built on RangeBase. This class overrides the hooks for
 * infinity sentinels, the null and empty singletons and new instances. Bounds are written with a
 * period as decimal separator and parsed with the invariant culture, so the text form does not
 * depend on the current culture.
 */
using System;
using System.Globalization;
namespace Devart.Data.PostgreSql
{
  [Serializable]
  internal class PgSqlNumericRange : RangeBase<decimal>
  {
    /// <summary>
    /// Built with isNull true and returned by CreateNull, so it is the null range.
    /// </summary>
    public static readonly PgSqlNumericRange Empty;
    /// <summary>
    /// Both bounds are zero; CreateEmpty returns it. Because the two-argument constructor makes
    /// both ends inclusive, Contains(0) is true for it.
    /// </summary>
    public static readonly PgSqlNumericRange Zero;
    static PgSqlNumericRange()
    {
      Empty = new PgSqlNumericRange(true);
      Zero = new PgSqlNumericRange(decimal.Zero, decimal.Zero);
    }
    /// <summary>
    /// Unlike the other range types here, both ends are inclusive: for (1.5, 2.5) Contains(2.5) is
    /// true.
    /// </summary>
    public PgSqlNumericRange(decimal lower, decimal upper)
      : this(lower, true, upper, true)
    {
    }
    public PgSqlNumericRange(decimal lower, bool lowerInclusive, decimal upper, bool upperInclusive)
      : base(lower, lowerInclusive, upper, upperInclusive)
    {
    }
    internal PgSqlNumericRange(bool isNull)
      : base(isNull)
    {
    }
    /// <summary>
    /// Runs the inherited Parse on a new non-null instance and casts the result.
    /// </summary>
    public static PgSqlNumericRange Parse4(string value)
    {
      return (PgSqlNumericRange) new PgSqlNumericRange(false).Parse(value);
    }
    public override bool Contains(decimal value)
    {
      if (this.IsNull || this.IsEmpty())
        return false;
      // An infinite end accepts every value; otherwise equality passes only on an inclusive end.
      if ((this.IsLowerInfinite() || (this.IsLowerInclusive() ? value >= this.GetLower() : value > this.GetLower())) && (this.IsUpperInfinite() || (this.IsUpperInclusive() ? value <= this.GetUpper() : value < this.GetUpper())))
        return true;
      return false;
    }
    /// <summary>
    /// decimal.MinValue and decimal.MaxValue stand for the infinite ends.
    /// </summary>
    protected override decimal GetLowerInfinityValue()
    {
      return decimal.MinValue;
    }
    protected override decimal GetUpperInfinityValue()
    {
      return decimal.MaxValue;
    }
    protected override RangeBase<decimal> CreateNull()
    {
      return Empty;
    }
    protected override RangeBase<decimal> CreateEmpty()
    {
      return Zero;
    }
    protected override string FormatValue(decimal value)
    {
      // Cloning the current culture's format and forcing "." keeps 1.5 from being written as 1,5
      // under cultures with a comma separator.
      NumberFormatInfo formatInfo = (NumberFormatInfo) CultureInfo.CurrentCulture.NumberFormat.Clone();
      formatInfo.NumberDecimalSeparator = ".";
      return value.ToString((IFormatProvider) formatInfo);
    }
    protected override decimal ParseValue(string value)
    {
      // Invariant parsing matches the period written by FormatValue.
      return decimal.Parse(value, (IFormatProvider) NumberFormatInfo.InvariantInfo);
    }
    protected override RangeBase<decimal> CreateRange(decimal lower, bool lowerInclusive, decimal upper, bool upperInclusive)
    {
      return new PgSqlNumericRange(lower, lowerInclusive, upper, upperInclusive);
    }
  }
}
