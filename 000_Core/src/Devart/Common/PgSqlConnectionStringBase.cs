using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;

namespace Devart.Common
{
  /// <summary>
  /// A connection string parsed into its options (PgSqlConnectionOptions derives from it). Each key is looked up,
  /// without case, in the provider's alias table and kept under the canonical name the table gives; a key the table
  /// lacks is refused. The provider reads each option by its canonical name with its default (a: number or flag,
  /// b and c: text). Two options objects are equal when their connection strings are.
  /// </summary>
  internal abstract class PgSqlConnectionStringBase
  {
    private readonly string connectionString;
    private readonly Dictionary<string, string> values;

    protected PgSqlConnectionStringBase(string connectionString, Hashtable keywords, bool allowUnknown)
    {
      this.connectionString = connectionString ?? string.Empty;
      values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
      DbConnectionStringBuilder parser = new DbConnectionStringBuilder();
      parser.ConnectionString = this.connectionString;
      foreach (string key in parser.Keys)
      {
        object canonical = keywords[key.ToLowerInvariant()];
        if (canonical == null)
        {
          if (!allowUnknown)
            throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, "Unknown connection string parameter '{0}'.", key));
          canonical = key;
        }
        values[(string)canonical] = Convert.ToString(parser[key], CultureInfo.InvariantCulture);
      }
    }

    protected PgSqlConnectionStringBase(PgSqlConnectionStringBase options)
    {
      connectionString = options.connectionString;
      values = new Dictionary<string, string>(options.values, StringComparer.OrdinalIgnoreCase);
    }

    protected bool a(string key, bool defaultValue)
    {
      string text;
      if (!values.TryGetValue(key, out text) || text.Trim().Length == 0)
        return defaultValue;
      switch (text.Trim().ToLowerInvariant())
      {
        case "true":
        case "yes":
        case "1":
          return true;
        case "false":
        case "no":
        case "0":
          return false;
      }
      throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, "Invalid value '{0}' of connection string parameter '{1}'.", text, key));
    }

    protected int a(string key, int defaultValue)
    {
      string text;
      if (!values.TryGetValue(key, out text) || text.Trim().Length == 0)
        return defaultValue;
      int result;
      if (!int.TryParse(text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
        throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, "Invalid value '{0}' of connection string parameter '{1}'.", text, key));
      return result;
    }

    protected string b(string key, string defaultValue)
    {
      string text;
      return values.TryGetValue(key, out text) ? text : defaultValue;
    }

    protected string c(string key, string defaultValue)
    {
      return b(key, defaultValue).Trim();
    }

    /// <summary>The connection string without the given key (the password, when it is masked).</summary>
    protected string c(string key)
    {
      DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
      builder.ConnectionString = connectionString;
      foreach (string name in new List<string>(CastKeys(builder.Keys)))
        if (string.Compare(name, key, StringComparison.OrdinalIgnoreCase) == 0)
          builder.Remove(name);
      return builder.ConnectionString;
    }

    private static IEnumerable<string> CastKeys(ICollection keys)
    {
      foreach (object key in keys)
        yield return (string)key;
    }

    /// <summary>Whether the password stays in the connection string when it is shown (Persist Security Info).</summary>
    protected bool a6()
    {
      return a("persist security info", false);
    }

    public override string ToString()
    {
      return connectionString;
    }

    public override bool Equals(object obj)
    {
      PgSqlConnectionStringBase other = obj as PgSqlConnectionStringBase;
      return other != null && other.GetType() == GetType() && string.Equals(other.connectionString, connectionString, StringComparison.Ordinal);
    }

    public override int GetHashCode()
    {
      return connectionString.GetHashCode();
    }

    public abstract string ToMaskedString(bool A_0);

    public abstract bool Enlist();

    public abstract bool TransactionScopeLocal();

    public abstract bool ValidateConnection();

    /// <summary>Whether readers answer the provider's own types for columns (no key of this connection string sets it).</summary>
    public virtual bool UseProviderTypes()
    {
      return false;
    }

    /// <summary>Whether a composite type's columns are taken as arrays (no key of this connection string sets it).</summary>
    public virtual bool an()
    {
      return false;
    }

    /// <summary>The statement a pooled connection is checked alive with.</summary>
    public virtual string ValidationQuery
    {
      get { return "SELECT 1"; }
    }
  }
}
