using System;
using System.Text;

namespace Devart.Data.MySql
{
  /// <summary>
  /// The MySQL provider's error-message accessor. The tree holds no message resources for it:
  /// each call answers a text made from its arguments alone (the key, then the arguments when
  /// there are any), the same for the same arguments.
  /// </summary>
  internal static class ErrorMessages
  {
    public static string GetString(string key, params object[] args)
    {
      if (args == null || args.Length == 0)
        return key ?? string.Empty;
      StringBuilder text = new StringBuilder(key ?? string.Empty);
      text.Append(": ");
      for (int i = 0; i < args.Length; i++)
      {
        if (i > 0)
          text.Append(", ");
        text.Append(Convert.ToString(args[i]));
      }
      return text.ToString();
    }

    public static string Format(string key, params object[] args)
    {
      return GetString(key, args);
    }

    public static string a(string key)
    {
      return GetString(key);
    }
  }
}
