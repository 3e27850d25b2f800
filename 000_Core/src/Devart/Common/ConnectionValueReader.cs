using System;
using System.Globalization;

namespace Devart.Common
{
  /// <summary>Reads a connection string option's value (a string as parsed, or a value set in code) as the property's type.</summary>
  internal static class ConnectionValueReader
  {
    public static string ReadString(object value)
    {
      return Convert.ToString(value, CultureInfo.InvariantCulture);
    }

    public static int ReadInt32(object value)
    {
      if (value is string)
        return int.Parse(((string)value).Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture);
      return Convert.ToInt32(value, CultureInfo.InvariantCulture);
    }

    public static bool ReadBoolean(object value)
    {
      string text = value as string;
      if (text == null)
        return Convert.ToBoolean(value, CultureInfo.InvariantCulture);
      switch (text.Trim().ToLowerInvariant())
      {
        case "true": case "yes": return true;
        case "false": case "no": return false;
        default: throw new FormatException(ResourceMessagesText(text));
      }
    }

    private static string ResourceMessagesText(string text)
    {
      return global::Devart.Common.Devart.Data.SqlShim1294312.ResourceMessages.GetString("InvalidConnectionOptionValue", text);
    }
  }
}
