using System;
using System.Globalization;
using System.Text;

namespace Devart.Data.MySql
{
  /// <summary>
  /// Writes a MySQL decimal too large for System.Decimal (its invariant text) as a format
  /// provider wants it: the provider's negative sign and decimal separator; the standard formats
  /// N and F also cut or pad the decimals to their count (N groups the integer digits).
  /// </summary>
  internal static class DecimalFormatter
  {
    public static string a(string invariantText, string format, IFormatProvider formatProvider)
    {
      NumberFormatInfo info = NumberFormatInfo.GetInstance(formatProvider);
      string text = invariantText.Trim();
      bool negative = text.StartsWith("-", StringComparison.Ordinal);
      if (negative || text.StartsWith("+", StringComparison.Ordinal))
        text = text.Substring(1);
      int point = text.IndexOf('.');
      string integer = point < 0 ? text : text.Substring(0, point);
      string fraction = point < 0 ? string.Empty : text.Substring(point + 1);

      char kind = string.IsNullOrEmpty(format) ? 'G' : char.ToUpperInvariant(format[0]);
      if (kind == 'N' || kind == 'F')
      {
        int decimals = info.NumberDecimalDigits;
        if (format != null && format.Length > 1)
          decimals = int.Parse(format.Substring(1), CultureInfo.InvariantCulture);
        fraction = fraction.Length > decimals ? fraction.Substring(0, decimals) : fraction.PadRight(decimals, '0');
        if (kind == 'N')
          integer = Group(integer, info.NumberGroupSeparator);
      }

      StringBuilder result = new StringBuilder();
      if (negative)
        result.Append(info.NegativeSign);
      result.Append(integer);
      if (fraction.Length > 0)
        result.Append(info.NumberDecimalSeparator).Append(fraction);
      return result.ToString();
    }

    private static string Group(string digits, string separator)
    {
      StringBuilder result = new StringBuilder();
      for (int i = 0; i < digits.Length; i++)
      {
        if (i > 0 && (digits.Length - i) % 3 == 0)
          result.Append(separator);
        result.Append(digits[i]);
      }
      return result.ToString();
    }
  }
}
