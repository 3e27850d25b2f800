using System;
using System.Globalization;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// The server's INTERVAL YEAR TO MONTH, which no file holds: written from its callers
  /// (OracleBinaryConverter's ReadIntervalYM/WriteIntervalYM, Data's serializer, the value readers, the
  /// direct-path loader): years and months, signed alike.
  /// </summary>
  internal struct DateTimeValue
  {
    private readonly int years, months;

    public DateTimeValue(int years, int months)
    {
      this.years = years;
      this.months = months;
    }

    public DateTimeValue(long totalMonths) : this((int)(totalMonths / 12), (int)(totalMonths % 12))
    {
    }

    /// <summary>A count of years, with its fraction in months.</summary>
    public DateTimeValue(double totalYears) : this((long)Math.Round(totalYears * 12))
    {
    }

    /// <summary>"years-months", as the server writes it (a sign in front for a negative interval).</summary>
    public static DateTimeValue Parse(string text)
    {
      text = text.Trim();
      bool negative = text.StartsWith("-");
      string[] parts = text.TrimStart('-', '+').Split('-');
      long total = long.Parse(parts[0], CultureInfo.InvariantCulture) * 12 + (parts.Length > 1 ? long.Parse(parts[1], CultureInfo.InvariantCulture) : 0);
      return new DateTimeValue(negative ? -total : total);
    }

    public int GetYears() { return years; }
    public int GetMonths() { return months; }

    public long GetTotalMonths()
    {
      return (long)years * 12 + months;
    }

    public override string ToString()
    {
      long total = GetTotalMonths();
      return (total < 0 ? "-" : "") + Math.Abs(total / 12) + "-" + Math.Abs(total % 12);
    }
  }
}
