using System;

namespace Devart.Data.PostgreSql
{
  /// <summary>
  /// The connection string builder's value conversions under the names it calls them by; the tolerant converters of
  /// the data layer (Devart.Common.Devart.Data.SqlShim1294312.ValueConverter) do the work.
  /// </summary>
  internal static class ValueConverter
  {
    public static string ConvertToString(object value)
    {
      return Devart.Common.Devart.Data.SqlShim1294312.ValueConverter.ToText(value);
    }

    public static int ConvertToInt32(object value)
    {
      return Devart.Common.Devart.Data.SqlShim1294312.ValueConverter.ToInt(value);
    }

    public static bool ConvertToBoolean(object value)
    {
      return Devart.Common.Devart.Data.SqlShim1294312.ValueConverter.ToBool(value);
    }
  }
}
