using System;
using System.Globalization;
using System.Text;

namespace Devart.Common.Devart.Data.SqlShim1294312
{
  /// <summary>
  /// The data layer's message accessor. The messages themselves are hidden resources that nothing
  /// in the tree holds, so each answer is made from the key and the arguments alone: the key,
  /// followed by the arguments when there are any. The same key and arguments give the same text,
  /// so a message that is built twice still compares equal.
  /// </summary>
  internal static class ResourceMessages
  {
    public static string GetString(string key, params object[] args)
    {
      StringBuilder text = new StringBuilder(key ?? string.Empty);
      if (args != null && args.Length > 0)
      {
        text.Append(": ");
        for (int i = 0; i < args.Length; i++)
        {
          if (i > 0)
            text.Append(", ");
          text.Append(Convert.ToString(args[i], CultureInfo.InvariantCulture));
        }
      }
      return text.ToString();
    }

    public static string Get(string key, params object[] args)
    {
      return GetString(key, args);
    }

    public static string a(string key, params object[] args)
    {
      return GetString(key, args);
    }
  }
}
