using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using System.Text;

namespace Devart.Common
{
  /// <summary>
  /// A parsed connection string: each key is mapped through the provider's keyword table to its
  /// canonical name; derived options read typed values with a/b and compare by value.
  /// </summary>
  internal class ConnectionStringOptions
  {
    private readonly Dictionary<string, string> values;
    private readonly List<string> order;
    private readonly Hashtable keywords;

    protected ConnectionStringOptions(string connectionString, Hashtable keywords, bool useOdbcRules)
    {
      this.keywords = keywords;
      values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
      order = new List<string>();
      DbConnectionStringBuilder builder = new DbConnectionStringBuilder(useOdbcRules);
      builder.ConnectionString = connectionString ?? string.Empty;
      foreach (string key in builder.Keys)
      {
        string name = key;
        if (keywords != null)
        {
          object canonical = keywords[key] ?? keywords[key.ToLowerInvariant()];
          if (canonical == null)
            throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Keyword not supported: '{0}'.", key));
          name = (string)canonical;
        }
        if (!values.ContainsKey(name))
          order.Add(name);
        values[name] = Convert.ToString(builder[key], CultureInfo.InvariantCulture);
      }
    }

    protected ConnectionStringOptions(ConnectionStringOptions source)
    {
      keywords = source.keywords;
      values = new Dictionary<string, string>(source.values, StringComparer.OrdinalIgnoreCase);
      order = new List<string>(source.order);
    }

    private bool TryGet(string name, out string value)
    {
      return values.TryGetValue(name, out value) && value != null;
    }

    /// <summary>Reads a boolean setting ("true"/"false", "yes"/"no", "1"/"0").</summary>
    protected bool a(string name, bool defaultValue)
    {
      string text;
      if (!TryGet(name, out text))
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
      throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Invalid value for key '{0}'.", name));
    }

    /// <summary>Reads an integer setting.</summary>
    protected int a(string name, int defaultValue)
    {
      string text;
      if (!TryGet(name, out text))
        return defaultValue;
      int result;
      if (!int.TryParse(text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
        throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Invalid value for key '{0}'.", name));
      return result;
    }

    /// <summary>Reads a string setting.</summary>
    protected string b(string name, string defaultValue)
    {
      string text;
      return TryGet(name, out text) ? text : defaultValue;
    }

    /// <summary>Removes a key from these options and answers the connection string that is left.</summary>
    protected string c(string name)
    {
      if (values.Remove(name))
        order.Remove(name);
      return ToString();
    }

    /// <summary>Persist Security Info: whether the password may stay in the string form.</summary>
    protected bool a6()
    {
      return a("persist security info", false);
    }

    /// <summary>The string form; with hideSecrets the password is left out unless persisted.</summary>
    public virtual string bkv(bool hideSecrets)
    {
      if (hideSecrets && !a6())
        return new ConnectionStringOptions(this).c("password");
      return ToString();
    }

    /// <summary>Enlist in the ambient transaction.</summary>
    public virtual bool bkw()
    {
      return a("enlist", true);
    }

    /// <summary>Keep the transaction scope local.</summary>
    public virtual bool bkx()
    {
      return false;
    }

    /// <summary>Validate a pooled connection before it is handed out again.</summary>
    public virtual bool bky()
    {
      return a("validate connection", false);
    }

    public override string ToString()
    {
      DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
      foreach (string name in order)
        builder[name] = values[name];
      return builder.ConnectionString;
    }

    public override bool Equals(object obj)
    {
      ConnectionStringOptions other = obj as ConnectionStringOptions;
      if (other == null || other.GetType() != GetType() || other.values.Count != values.Count)
        return false;
      foreach (KeyValuePair<string, string> pair in values)
      {
        string value;
        if (!other.values.TryGetValue(pair.Key, out value) || value != pair.Value)
          return false;
      }
      return true;
    }

    public override int GetHashCode()
    {
      int hash = 0;
      foreach (KeyValuePair<string, string> pair in values)
        hash ^= StringComparer.OrdinalIgnoreCase.GetHashCode(pair.Key) ^ (pair.Value ?? string.Empty).GetHashCode();
      return hash;
    }
  }
}
