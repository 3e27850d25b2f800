using System;
using System.Collections.Generic;
using System.Data.Common;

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
      DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
      builder.ConnectionString = connectionString ?? string.Empty;
      if (securityInfo != null)
        foreach (string key in securityInfo.Keys)
          builder.Remove(key);
      return builder.ConnectionString;
    }

    public bool ContainsKey(string key)
    {
      return values.ContainsKey(key);
    }

    public override string ToString()
    {
      if (!modified)
        return connectionString;
      DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
      foreach (KeyValuePair<string, string> pair in values)
        if (pair.Value != null)
          builder[pair.Key] = pair.Value;
      return builder.ConnectionString;
    }
  }
}
