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

    /// <summary>The value of a key; null when the string has no such key.</summary>
    public string this[string key]
    {
      get
      {
        string value;
        return values.TryGetValue(key, out value) ? value : null;
      }
    }

    public bool ContainsKey(string key)
    {
      return values.ContainsKey(key);
    }

    public override string ToString()
    {
      return connectionString;
    }
  }
}
