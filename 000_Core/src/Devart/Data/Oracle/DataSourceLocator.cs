using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// The data sources a client names (written from its caller, OracleDataSourceEnumerator): the entries of
  /// tnsnames.ora in the given folder, else in TNS_ADMIN's, else in ORACLE_HOME's network/admin. Each entry
  /// gives its alias, its first address's host, port and protocol and its service name (or SID). With no
  /// such file there are none.
  /// </summary>
  internal static class DataSourceLocator
  {
    public static IEnumerable<DataSourceEntry> FindDataSources(string location)
    {
      string file = FindFile(location);
      if (file == null)
        yield break;
      string text = Regex.Replace(File.ReadAllText(file), "#[^\n]*", string.Empty);
      int position = 0;
      while (position < text.Length)
      {
        int equals = text.IndexOf('=', position);
        int open = equals < 0 ? -1 : text.IndexOf('(', equals);
        if (open < 0)
          yield break;
        int close = open, depth = 0;
        for (; close < text.Length; close++)
        {
          depth += text[close] == '(' ? 1 : text[close] == ')' ? -1 : 0;
          if (depth == 0)
            break;
        }
        string body = text.Substring(open, Math.Min(close + 1, text.Length) - open);
        foreach (string alias in text.Substring(position, equals - position).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
        {
          DataSourceEntry entry = new DataSourceEntry();
          entry.InstanceName = alias.Trim();
          entry.ServerName = Value(body, "HOST");
          entry.Port = Value(body, "PORT");
          entry.Protocol = Value(body, "PROTOCOL");
          entry.ServiceName = Value(body, "SERVICE_NAME");
          if (entry.ServiceName.Length == 0)
            entry.ServiceName = Value(body, "SID");
          yield return entry;
        }
        position = close + 1;
      }
    }

    private static string FindFile(string location)
    {
      string oracleHome = Environment.GetEnvironmentVariable("ORACLE_HOME");
      string[] folders =
      {
        string.IsNullOrEmpty(location) ? null : location,
        Environment.GetEnvironmentVariable("TNS_ADMIN"),
        string.IsNullOrEmpty(oracleHome) ? null : Path.Combine(Path.Combine(oracleHome, "network"), "admin")
      };
      foreach (string folder in folders)
        if (!string.IsNullOrEmpty(folder) && File.Exists(Path.Combine(folder, "tnsnames.ora")))
          return Path.Combine(folder, "tnsnames.ora");
      return null;
    }

    private static string Value(string body, string key)
    {
      Match match = Regex.Match(body, @"\(\s*" + key + @"\s*=\s*([^()]*?)\s*\)", RegexOptions.IgnoreCase);
      return match.Success ? match.Groups[1].Value : string.Empty;
    }
  }
}
