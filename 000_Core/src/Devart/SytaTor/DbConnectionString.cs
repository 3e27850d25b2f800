using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Text;

namespace Devart.SytaTor
{
  /// <summary>
  /// The key/value pairs of a connection string (for example "Data Source=srv;Initial Catalog=db"), read by key; keys
  /// compare with the given comparer, case-insensitively when none is given.
  /// </summary>
  public class DbConnectionString
  {
    private readonly Dictionary<string, string> values;
    private readonly string connectionString;
    private bool modified;

    public DbConnectionString(string connectionString)
      : this(connectionString, null)
    {
    }

    public DbConnectionString(string connectionString, IEqualityComparer<string> keyComparer)
    {
      this.connectionString = connectionString ?? string.Empty;
      values = new Dictionary<string, string>(keyComparer ?? StringComparer.OrdinalIgnoreCase);
      DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
      builder.ConnectionString = this.connectionString;
      foreach (string key in builder.Keys)
        values[key] = Convert.ToString(builder[key]);
    }

    /// <summary>The value of a key; null when the string has no such key. Setting a key changes the string (ToString).</summary>
    public string this[string key]
    {
      get
      {
        string value;
        return values.TryGetValue(key, out value) ? value : null;
      }
      set
      {
        values[key] = value;
        modified = true;
      }
    }

    /// <summary>The connection string without the keys of the security info (the string shown and stored in plain text).</summary>
    public static string CutUnnecessaryParameters(string connectionString, IDictionary<string, string> securityInfo)
    {
      DbConnectionString parsed = new DbConnectionString(connectionString);
      if (securityInfo != null)
        foreach (string key in securityInfo.Keys)
          parsed.modified |= parsed.values.Remove(key);
      return parsed.ToString();
    }

    /// <summary>The connection string without the given keys (the package's error report hides them).</summary>
    public static string RemoveKeyValuePairs(string connectionString, string[] keys)
    {
      DbConnectionString parsed = new DbConnectionString(connectionString);
      foreach (string key in keys)
        parsed.modified |= parsed.values.Remove(key);
      return parsed.ToString();
    }

    public bool ContainsKey(string key)
    {
      return values.ContainsKey(key);
    }

    /// <summary>The string as given; once a key is set, its keys (as the string names them) with their values now.</summary>
    public override string ToString()
    {
      if (!modified)
        return connectionString;
      StringBuilder text = new StringBuilder();
      HashSet<string> written = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
      foreach (string name in KeyNames(connectionString))
        Append(text, name, this[name], written);
      foreach (KeyValuePair<string, string> pair in values)
        Append(text, pair.Key, pair.Value, written);
      return text.ToString();
    }

    private static void Append(StringBuilder text, string key, string value, HashSet<string> written)
    {
      if (value != null && written.Add(key))
        DbConnectionStringBuilder.AppendKeyValuePair(text, key, value);
    }

    /// <summary>The keys of the string as it writes them: the text before '=' of each ';'-separated pair outside quotes.</summary>
    private static IEnumerable<string> KeyNames(string connectionString)
    {
      char quote = '\0';
      int start = 0;
      for (int i = 0; i <= connectionString.Length; i++)
      {
        char c = i < connectionString.Length ? connectionString[i] : ';';
        if (quote != '\0')
        {
          if (c == quote)
            quote = '\0';
        }
        else if ((c == '"' || c == '\'') && connectionString.LastIndexOf('=', i) >= start)
          quote = c;
        else if (c == ';')
        {
          string pair = connectionString.Substring(start, i - start);
          int equals = pair.IndexOf('=');
          if (equals > 0)
            yield return pair.Substring(0, equals).Trim();
          start = i + 1;
        }
      }
    }
  }
}
