// Stand-in for the vendor's SQL Server data provider (Devart.Data.SqlServer), which no registry serves: SqlConnectionStringBuilder.
using System;
using System.Data.Common;

namespace Devart.Data.SqlServer
{
  /// <summary>
  /// A SQL Server connection string, as the provider's object factory makes it for the connection editors and
  /// as the studio reads it: server, database, sign-in, and the options the studio sets. A keyword is found
  /// under any of its names (Server for Data Source, Database for Initial Catalog, UID for User ID...); a value
  /// set is written under the first name. Values not set answer SQL Server's defaults.
  /// </summary>
  public class SqlConnectionStringBuilder : DbConnectionStringBuilder
  {
    private static readonly string[][] Keywords =
    {
      new[] { "Data Source", "Server", "Address", "Addr", "Network Address" },
      new[] { "Initial Catalog", "Database" },
      new[] { "Integrated Security", "Trusted_Connection" },
      new[] { "User ID", "UID", "User" },
      new[] { "Password", "PWD" },
      new[] { "Authentication" },
      new[] { "Workstation ID", "WSID" },
      new[] { "Encrypt" },
      new[] { "Application Name", "App" },
      new[] { "Connect Timeout", "Connection Timeout", "Timeout" },
      new[] { "Pooling" },
      new[] { "Enlist" },
      new[] { "MultipleActiveResultSets" }
    };

    public SqlConnectionStringBuilder()
    {
    }

    public SqlConnectionStringBuilder(string connectionString)
    {
      ConnectionString = connectionString;
    }

    public string DataSource
    {
      get { return GetString("Data Source"); }
      set { SetValue("Data Source", value); }
    }

    public string InitialCatalog
    {
      get { return GetString("Initial Catalog"); }
      set { SetValue("Initial Catalog", value); }
    }

    /// <summary>Windows authentication; "SSPI" reads as true.</summary>
    public bool IntegratedSecurity
    {
      get { return GetBoolean("Integrated Security", false); }
      set { SetValue("Integrated Security", value); }
    }

    public string UserID
    {
      get { return GetString("User ID"); }
      set { SetValue("User ID", value); }
    }

    public string Password
    {
      get { return GetString("Password"); }
      set { SetValue("Password", value); }
    }

    /// <summary>Written as SQL Server names it ("Sql Password", "Active Directory Password"...); NotSpecified leaves it out.</summary>
    public SqlAuthenticationMethod Authentication
    {
      get
      {
        string value = GetString("Authentication").Replace(" ", string.Empty);
        if (string.Equals(value, "SqlPassword", StringComparison.OrdinalIgnoreCase))
          return SqlAuthenticationMethod.SqlPassword;
        if (string.Equals(value, "ActiveDirectoryPassword", StringComparison.OrdinalIgnoreCase))
          return SqlAuthenticationMethod.ActiveDirectoryPassword;
        if (string.Equals(value, "ActiveDirectoryIntegrated", StringComparison.OrdinalIgnoreCase))
          return SqlAuthenticationMethod.ActiveDirectoryIntegrated;
        return SqlAuthenticationMethod.NotSpecified;
      }
      set
      {
        switch (value)
        {
          case SqlAuthenticationMethod.SqlPassword:
            SetValue("Authentication", "Sql Password");
            break;
          case SqlAuthenticationMethod.ActiveDirectoryPassword:
            SetValue("Authentication", "Active Directory Password");
            break;
          case SqlAuthenticationMethod.ActiveDirectoryIntegrated:
            SetValue("Authentication", "Active Directory Integrated");
            break;
          default:
            SetValue("Authentication", null);
            break;
        }
      }
    }

    public string WorkstationID
    {
      get { return GetString("Workstation ID"); }
      set { SetValue("Workstation ID", value); }
    }

    public bool Encrypt
    {
      get { return GetBoolean("Encrypt", false); }
      set { SetValue("Encrypt", value); }
    }

    public string ApplicationName
    {
      get { return GetString("Application Name"); }
      set { SetValue("Application Name", value); }
    }

    /// <summary>Seconds to wait for the server; 15 when not set.</summary>
    public int ConnectTimeout
    {
      get
      {
        int value;
        return int.TryParse(GetString("Connect Timeout"), out value) ? value : 15;
      }
      set { SetValue("Connect Timeout", value); }
    }

    public bool Pooling
    {
      get { return GetBoolean("Pooling", true); }
      set { SetValue("Pooling", value); }
    }

    public bool Enlist
    {
      get { return GetBoolean("Enlist", true); }
      set { SetValue("Enlist", value); }
    }

    public bool MultipleActiveResultSets
    {
      get { return GetBoolean("MultipleActiveResultSets", false); }
      set { SetValue("MultipleActiveResultSets", value); }
    }

    /// <summary>A keyword read under any of its names ("server", "uid"...); a known one not set answers an empty text.</summary>
    public override object this[string keyword]
    {
      get
      {
        object value;
        if (TryGetValue(keyword, out value))
          return value;
        if (Array.IndexOf(Keywords, NamesOf(keyword)) >= 0)
          return string.Empty;
        throw new ArgumentException("Keyword not supported: '" + keyword + "'.");
      }
    }

    public override bool ContainsKey(string keyword)
    {
      foreach (string name in NamesOf(keyword))
        if (base.ContainsKey(name))
          return true;
      return false;
    }

    public override bool ShouldSerialize(string keyword)
    {
      return ContainsKey(keyword);
    }

    public override bool Remove(string keyword)
    {
      bool removed = false;
      foreach (string name in NamesOf(keyword))
        removed |= base.Remove(name);
      return removed;
    }

    public override bool TryGetValue(string keyword, out object value)
    {
      foreach (string name in NamesOf(keyword))
        if (base.TryGetValue(name, out value))
          return true;
      value = null;
      return false;
    }

    private static string[] NamesOf(string keyword)
    {
      foreach (string[] names in Keywords)
        foreach (string name in names)
          if (string.Equals(name, keyword, StringComparison.OrdinalIgnoreCase))
            return names;
      return new[] { keyword };
    }

    private string GetString(string keyword)
    {
      object value;
      return TryGetValue(keyword, out value) && value != null ? Convert.ToString(value) : string.Empty;
    }

    private bool GetBoolean(string keyword, bool defaultValue)
    {
      string value = GetString(keyword).Trim();
      if (value.Length == 0)
        return defaultValue;
      return string.Equals(value, "true", StringComparison.OrdinalIgnoreCase) || string.Equals(value, "yes", StringComparison.OrdinalIgnoreCase) ||
        string.Equals(value, "sspi", StringComparison.OrdinalIgnoreCase);
    }

    // The value replaces the keyword under all its names; null or an empty text takes the keyword out.
    private void SetValue(string keyword, object value)
    {
      Remove(keyword);
      if (value != null && !(value is string && ((string)value).Length == 0))
        base[keyword] = value is bool ? ((bool)value ? "True" : "False") : value;
    }
  }
}
