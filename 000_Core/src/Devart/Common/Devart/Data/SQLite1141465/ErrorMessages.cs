using System;
using System.Text;

namespace Devart.Common.Devart.Data.SQLite1141465
{
  /// <summary>
  /// The SQLite provider's error-message accessor (SQLiteErrorMessages derives from it for its
  /// keys). The tree holds no message resources for it: each call answers a text made from its
  /// arguments alone — the key, followed by the arguments when there are any — the same for the
  /// same arguments.
  /// </summary>
  internal class ErrorMessages
  {
    protected ErrorMessages()
    {
    }

    public static string GetString(string key)
    {
      return key ?? string.Empty;
    }

    public static string GetMessage(string key, params object[] args)
    {
      return a(key, args);
    }

    public static string a(string key, params object[] args)
    {
      if (args == null || args.Length == 0)
        return GetString(key);
      StringBuilder text = new StringBuilder(GetString(key));
      text.Append(": ");
      for (int i = 0; i < args.Length; i++)
      {
        if (i > 0)
          text.Append(", ");
        text.Append(Convert.ToString(args[i]));
      }
      return text.ToString();
    }
  }
}
