using System;
using System.Collections.Generic;
using System.Globalization;

namespace Devart.Data.MySql
{
  /// <summary>
  /// The MySQL client's error messages by code, and which errors end the connection (it is
  /// marked broken), stop a running query, or are only warnings.
  /// </summary>
  internal static class ErrorClassifier
  {
    private static readonly Dictionary<int, string> messages = new Dictionary<int, string>
    {
      { 2000, "Unknown MySQL error" },
      { 2002, "Can't connect to local MySQL server through socket '{0}' ({1})" },
      { 2003, "Can't connect to MySQL server on '{0}' ({1})" },
      { 2005, "Unknown MySQL server host '{0}' ({1})" },
      { 2006, "MySQL server has gone away" },
      { 2007, "Protocol mismatch; server version = {0}, client version = {1}" },
      { 2013, "Lost connection to MySQL server during query" },
      { 2014, "Commands out of sync; you can't run this command now" },
      { 2026, "SSL connection error: {0}" },
      { 2027, "Malformed packet" },
      { 2055, "Lost connection to MySQL server at '{0}', system error: {1}" }
    };

    /// <summary>The client's message for a code, its arguments put in ("Unknown MySQL error" for an unknown code).</summary>
    public static string a(int code, params object[] args)
    {
      string text;
      if (!messages.TryGetValue(code, out text))
        text = messages[2000];
      try
      {
        return string.Format(CultureInfo.InvariantCulture, text, args ?? new object[0]);
      }
      catch (FormatException)
      {
        return text;
      }
    }

    /// <summary>
    /// Whether an error leaves the session unusable: the connection was lost or could not be made
    /// (2002, 2003, 2006, 2013, 2026, 2055), or the server ended the connection (1053 shutdown,
    /// 1152-1161 network errors, 1927 connection killed).
    /// </summary>
    public static bool a(MySqlException e)
    {
      int code = e.GetErrorCode();
      switch (code)
      {
        case 2002:
        case 2003:
        case 2006:
        case 2013:
        case 2026:
        case 2055:
        case 1053:
        case 1927:
          return true;
      }
      return code >= 1152 && code <= 1161;
    }

    public static bool IsFatal(MySqlException e)
    {
      return a(e);
    }

    /// <summary>Whether a query stopped before its end: the command timed out, was interrupted (1317) or its connection was lost.</summary>
    public static bool IsQueryAborted(Exception e)
    {
      if (e is global::Devart.Common.ServerTimeoutException || e is TimeoutException)
        return true;
      MySqlException m = e as MySqlException;
      return m != null && (m.GetErrorCode() == 1317 || m.GetErrorCode() == 2013);
    }

    /// <summary>Whether the server still runs the aborted query (a timeout), so that it is killed rather than its connection closed.</summary>
    public static bool NeedsKill(Exception e)
    {
      return e is global::Devart.Common.ServerTimeoutException || e is TimeoutException;
    }

    /// <summary>Whether an error is a warning (SQL state class 01).</summary>
    public static bool IsWarning(MySqlException e)
    {
      string state = e.GetSqlState();
      return state != null && state.StartsWith("01", StringComparison.Ordinal);
    }
  }
}
