using System;
using System.Data.Common;

namespace Devart.Common
{
  /// <summary>
  /// A provider's parsed connection options: the string they were read from, and that string
  /// rebuilt with or without its passwords (a pool or a second connection is keyed on it).
  /// </summary>
  internal abstract class DbConnectionOptions
  {
    private readonly DbConnectionStringBuilder builder;

    protected DbConnectionOptions(DbConnectionStringBuilder builder)
    {
      this.builder = builder;
    }

    protected DbConnectionStringBuilder Builder
    {
      get { return builder; }
    }

    /// <summary>The connection string; without includePassword every key that names a password or passphrase is dropped.</summary>
    public string ToConnectionString(bool includePassword)
    {
      if (includePassword)
        return builder.ConnectionString;

      DbConnectionStringBuilder copy = new DbConnectionStringBuilder();
      foreach (string key in builder.Keys)
      {
        string lower = key.ToLowerInvariant();
        if (lower.EndsWith("password", StringComparison.Ordinal) || lower.EndsWith("passphrase", StringComparison.Ordinal) || lower == "pwd")
          continue;
        copy[key] = builder[key];
      }
      return copy.ConnectionString;
    }

    public string GetConnectionString(bool includePassword)
    {
      return ToConnectionString(includePassword);
    }
  }
}
