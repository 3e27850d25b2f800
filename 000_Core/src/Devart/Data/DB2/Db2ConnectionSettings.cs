using System.Collections.Generic;
using System.Data.Common;
using Devart.Common;

namespace Devart.Data.DB2
{
  /// <summary>
  /// A parsed DB2 connection string (Db2ConnectionFactory makes it for DB2Connection; Db2ProxyConnection copies it,
  /// drops the provider's own keys and hands the rest to the client): the keys of DB2ConnectionOptions, read typed.
  /// The one-letter members are the names its callers use: c(name) drops a key, a(name, value) sets one, c() is the
  /// database, g/h/bjw/i/j the pool's minimum, maximum, connect timeout, lifetime and whether it pools, gu/gv/gw
  /// enlist, local transaction scope and validation.
  /// </summary>
  internal class Db2ConnectionSettings : ConnectionStringOptions
  {
    private readonly Dictionary<string, string> changed = new Dictionary<string, string>(System.StringComparer.OrdinalIgnoreCase);

    public Db2ConnectionSettings(string connectionString)
      : base(connectionString, DB2ConnectionOptions.Synonyms, false)
    {
    }

    public Db2ConnectionSettings(Db2ConnectionSettings source)
      : base(source)
    {
      foreach (KeyValuePair<string, string> pair in source.changed)
        changed[pair.Key] = pair.Value;
    }

    private string Get(string name, string defaultValue)
    {
      string value;
      return changed.TryGetValue(name, out value) ? value : b(name, defaultValue);
    }

    public new string c(string name)
    {
      changed.Remove(name);
      return base.c(name);
    }

    public void a(string name, string value)
    {
      changed[name] = value;
    }

    public string c()
    {
      return GetDatabase();
    }

    public bool gu()
    {
      return bkw();
    }

    public bool gv()
    {
      return a("Transaction Scope Local", false);
    }

    public bool gw()
    {
      return bky();
    }

    public int g()
    {
      return a("Min Pool Size", 0);
    }

    public int h()
    {
      return a("Max Pool Size", 100);
    }

    public int bjw()
    {
      return GetConnectionTimeout("Connect Timeout", 15);
    }

    public int i()
    {
      return a("Connection Lifetime", 0);
    }

    public bool j()
    {
      return a("Pooling", true);
    }

    /// <summary>The "Current Schema" key: the proxy sets CURRENT SCHEMA and CURRENT PATH to it after each open.</summary>
    public string GetCurrentSchema()
    {
      return Get("Current Schema", null);
    }

    public string GetHost()
    {
      return Get("Server", string.Empty);
    }

    public string GetDatabase()
    {
      return Get("Database", string.Empty);
    }

    public void SetDatabase(string value)
    {
      changed["Database"] = value;
    }

    public string GetUserId()
    {
      return Get("User ID", string.Empty);
    }

    public string GetPassword()
    {
      return Get("Password", string.Empty);
    }

    /// <summary>
    /// Db2Command reads this as BindByName: with the client's "HostVarParameters" key on, ":name" host variables in a
    /// command text are parameters as well as "@name" and "?".
    /// </summary>
    public bool BindByName
    {
      get { return a("HostVarParameters", false); }
    }

    public int GetCommandTimeout()
    {
      return a("Default Command Timeout", 30);
    }

    public int GetConnectionTimeout(string name, int defaultValue)
    {
      return a(name, defaultValue);
    }

    public override string ToString()
    {
      if (changed.Count == 0)
        return base.ToString();
      DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
      builder.ConnectionString = base.ToString();
      foreach (KeyValuePair<string, string> pair in changed)
        builder[pair.Key] = pair.Value;
      return builder.ConnectionString;
    }
  }
}
