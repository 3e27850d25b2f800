using System;
using System.Data.Common;
using System.Globalization;

namespace Devart.Data.MySql
{
  /// <summary>
  /// Builds and reads a MySQL connection string: each key is stored under its canonical name
  /// ("Server" and "Data Source" as "Host", "User" and "Uid" as "User Id", "Pwd" as "Password"),
  /// so that two strings that name the same settings differently compare as equivalent.
  /// </summary>
  internal class MySqlConnectionStringBuilder : DbConnectionStringBuilder
  {
    public MySqlConnectionStringBuilder()
    {
    }

    public MySqlConnectionStringBuilder(string connectionString)
    {
      ConnectionString = connectionString ?? string.Empty;
    }

    /// <summary>The canonical name of a key, as the connection's options read it.</summary>
    public static string GetCanonicalKey(string keyword)
    {
      string key = (keyword ?? string.Empty).Trim();
      switch (key.ToLowerInvariant())
      {
        case "server":
        case "data source":
        case "datasource":
          return "Host";
        case "user":
        case "uid":
        case "user name":
        case "username":
        case "userid":
          return "User Id";
        case "pwd":
          return "Password";
        case "initial catalog":
        case "schema":
          return "Database";
        default:
          return key;
      }
    }

    /// <summary>A key's value; the user id, which a string with an empty user does not hold, answers empty.</summary>
    public override object this[string keyword]
    {
      get { return GetCanonicalKey(keyword) == "User Id" ? UserId : base[GetCanonicalKey(keyword)]; }
      set { base[GetCanonicalKey(keyword)] = value; }
    }

    public override bool ContainsKey(string keyword)
    {
      return base.ContainsKey(GetCanonicalKey(keyword));
    }

    public override bool Remove(string keyword)
    {
      return base.Remove(GetCanonicalKey(keyword));
    }

    public override bool TryGetValue(string keyword, out object value)
    {
      return base.TryGetValue(GetCanonicalKey(keyword), out value);
    }

    public string GetString(string keyword, string defaultValue)
    {
      object value;
      return TryGetValue(keyword, out value) && value != null ? Convert.ToString(value, CultureInfo.InvariantCulture) : defaultValue;
    }

    public int GetInt32(string keyword, int defaultValue)
    {
      string value = GetString(keyword, null);
      return string.IsNullOrEmpty(value) ? defaultValue : int.Parse(value, NumberStyles.Integer, CultureInfo.InvariantCulture);
    }

    public bool GetBoolean(string keyword, bool defaultValue)
    {
      string value = GetString(keyword, null);
      if (string.IsNullOrEmpty(value))
        return defaultValue;
      switch (value.Trim().ToLowerInvariant())
      {
        case "true":
        case "yes":
        case "1":
          return true;
        case "false":
        case "no":
        case "0":
          return false;
        default:
          throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Invalid value for key '{0}': '{1}'.", keyword, value));
      }
    }

    public string Host
    {
      get { return GetString("Host", string.Empty); }
      set { this["Host"] = value; }
    }

    public int Port
    {
      get { return GetInt32("Port", 3306); }
      set { this["Port"] = value; }
    }

    public string UserId
    {
      get { return GetString("User Id", string.Empty); }
      set { this["User Id"] = value; }
    }

    public string Password
    {
      get { return GetString("Password", string.Empty); }
      set { this["Password"] = value; }
    }

    public string Database
    {
      get { return GetString("Database", string.Empty); }
      set { this["Database"] = value; }
    }

    public bool Pooling
    {
      get { return GetBoolean("Pooling", true); }
      set { this["Pooling"] = value; }
    }

    public bool Enlist
    {
      get { return GetBoolean("Enlist", true); }
      set { this["Enlist"] = value; }
    }

    public string SshPassword
    {
      get { return GetString("SSH Password", string.Empty); }
      set { this["SSH Password"] = value; }
    }

    public string SshPassphrase
    {
      get { return GetString("SSH Passphrase", string.Empty); }
      set { this["SSH Passphrase"] = value; }
    }

    public string ProxyPassword
    {
      get { return GetString("Proxy Password", string.Empty); }
      set { this["Proxy Password"] = value; }
    }

    public string HttpPassword
    {
      get { return GetString("HTTP Password", string.Empty); }
      set { this["HTTP Password"] = value; }
    }
  }
}
