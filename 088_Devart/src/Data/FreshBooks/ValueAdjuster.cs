/*
 * Moves a value one step up or down for its type: DateTime by one second, Date by one day, and
 * Decimal by one unit in its last decimal place. Null, DBNull and other types come back unchanged.
 * SplitPart separately picks one side of a hyphen-separated pair.
 */
using System;
using System.Data;
using System.Globalization;

namespace Devart.Data.FreshBooks
{
  internal class ValueAdjuster
  {
    public static string SplitPart(object value, bool first)
    {
      string text = value as string;
      string part = "0";
      if (text != null)
      {
        // Empty pieces are dropped, so only text with exactly two non-empty pieces is split:
        // "10-20" gives "10" or "20", while "-5" or "1-2-3" give "0".
        string[] parts = text.Split(new[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 2)
        {
          part = first ? parts[0] : parts[1];
          if (string.IsNullOrEmpty(part))
            part = "0";
        }
      }
      return part;
    }

    public static object AdjustValue(object value, DbType dbType, bool increase)
    {
      if (value == null || value is DBNull)
        return value;

      if (dbType == DbType.DateTime)
      {
        DateTime dateTime = value is string ? DateTime.Parse((string)value) : (DateTime)value;
        dateTime = increase ? dateTime.AddSeconds(1) : dateTime.AddSeconds(-1);
        return dateTime;
      }

      if (dbType == DbType.Date)
      {
        DateTime date = value is string ? DateTime.Parse((string)value) : (DateTime)value;
        date = increase ? date.AddDays(1) : date.AddDays(-1);
        return date;
      }

      if (dbType == DbType.Decimal)
      {
        decimal number = Convert.ToDecimal(value, CultureInfo.InvariantCulture);
        number = AdjustDecimal(number, increase);
        return number;
      }

      return value;
    }

    private static decimal AdjustDecimal(decimal value, bool increase)
    {
      if (value == 0m)
      {
        if (!increase)
          return new decimal(1, 0, 0, true, 28);
        return new decimal(1, 0, 0, false, 28);
      }

      // The step is applied to the unsigned magnitude, so for a negative value the direction
      // flips: increasing -1.23 gives magnitude 122, that is -1.22.
      if (value < 0m)
        increase = !increase;

      // bits[3] holds the sign and the scale, and clearing it leaves the raw integer. For example,
      // 1.23 gives 123 at scale 2, and 124 rebuilt with the saved flags is 1.24.
      int[] bits = decimal.GetBits(value);
      int flags = bits[3];
      bits[3] = 0;
      decimal mantissa = new decimal(bits);

      if (mantissa == decimal.MaxValue && increase)
      {
        // At the largest mantissa with a nonzero scale, a fixed smaller mantissa is used and flags
        // -= 65536 lowers the scale by one. At scale zero the value is returned unchanged.
        if (flags != 0 && flags != int.MinValue)
        {
          mantissa = new decimal(-1717986918, -1717986919, 429496729, false, 0);
          flags -= 65536;
        }
      }
      else
        mantissa += increase ? 1 : -1;

      int[] resultBits = decimal.GetBits(mantissa);
      resultBits[3] = flags;
      return new decimal(resultBits);
    }
  }
}
