using System;
using System.Globalization;

namespace Devart.Data.PostgreSql
{
  /// <summary>
  /// The connection string builder's value conversions under the names it calls them by: text as it is, numbers in
  /// the invariant culture, and "true", "yes", "false", "no" (any case, padded) or a number for a flag; null refuses.
  /// </summary>
  internal static class ValueConverter
  {
    public static string ConvertToString(object value)
    {
      if (value == null)
        throw new ArgumentNullException("value");
      return Convert.ToString(value, CultureInfo.InvariantCulture);
    }

    public static int ConvertToInt32(object value)
    {
      string text = value as string;
      if (text != null)
        return int.Parse(text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture);
      if (value == null)
        throw new ArgumentNullException("value");
      return Convert.ToInt32(value, CultureInfo.InvariantCulture);
    }

    public static bool ConvertToBoolean(object value)
    {
      string text = value as string;
      if (text != null)
      {
        text = text.Trim();
        if (string.Equals(text, "true", StringComparison.OrdinalIgnoreCase) || string.Equals(text, "yes", StringComparison.OrdinalIgnoreCase))
          return true;
        if (string.Equals(text, "false", StringComparison.OrdinalIgnoreCase) || string.Equals(text, "no", StringComparison.OrdinalIgnoreCase))
          return false;
        return int.Parse(text, NumberStyles.Integer, CultureInfo.InvariantCulture) != 0;
      }
      if (value == null)
        throw new ArgumentNullException("value");
      return Convert.ToBoolean(value, CultureInfo.InvariantCulture);
    }
  }
}
