using System;
using System.Data.Common;
using System.Globalization;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// Builds and reads an Oracle connection string (written from 097's callers: the factory, the
  /// logical transaction's reconnect, OracleDatabase and the Integration Services connection
  /// manager). Keys are stored under the names LoginInfo reads ("Data Source" as "Server", "User"
  /// as "User Id"); the indexer answers the typed keys with their type and default, as the
  /// connection manager unboxes "Port" to int and "Direct" and "Persist Security Info" to bool.
  /// </summary>
  internal class OracleConnectionStringBuilder : DbConnectionStringBuilder
  {
    public OracleConnectionStringBuilder()
    {
    }

    public OracleConnectionStringBuilder(string connectionString)
    {
      ConnectionString = connectionString ?? string.Empty;
    }

    private static string GetCanonicalKey(string keyword)
    {
      string key = (keyword ?? string.Empty).Trim();
      switch (key.ToLowerInvariant())
      {
        case "data source": return "Server";
        case "user": return "User Id";
        default: return key;
      }
    }

    public override object this[string keyword]
    {
      get
      {
        string key = GetCanonicalKey(keyword);
        switch (key.ToLowerInvariant())
        {
          case "port": return Port;
          case "direct": return Direct;
          case "persist security info": return GetBoolean(key, false);
          case "connection timeout": return ConnectionTimeout;
          case "default command timeout": return DefaultCommandTimeout;
          case "unicode": return Unicode;
          case "pooling": return Pooling;
          case "enlist": return Enlist;
          default: return GetString(key);
        }
      }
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

    private string GetString(string keyword)
    {
      object value;
      return TryGetValue(keyword, out value) && value != null ? Convert.ToString(value, CultureInfo.InvariantCulture) : string.Empty;
    }

    private int GetInt32(string keyword, int defaultValue)
    {
      string value = GetString(keyword);
      return value.Length == 0 ? defaultValue : int.Parse(value, NumberStyles.Integer, CultureInfo.InvariantCulture);
    }

    private bool GetBoolean(string keyword, bool defaultValue)
    {
      string value = GetString(keyword).Trim().ToLowerInvariant();
      if (value.Length == 0)
        return defaultValue;
      if (value == "true" || value == "yes" || value == "1")
        return true;
      if (value == "false" || value == "no" || value == "0")
        return false;
      throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Invalid value for key '{0}': '{1}'.", keyword, value));
    }

    public string Server { get { return GetString("Server"); } set { this["Server"] = value; } }

    /// <summary>The listener's port; 1521 where the string names none, as OracleConnection.Open uses.</summary>
    public int Port { get { return GetInt32("Port", 1521); } set { this["Port"] = value; } }

    public string Sid { get { return GetString("Sid"); } set { this["Sid"] = value; } }

    public string ServiceName { get { return GetString("Service Name"); } set { this["Service Name"] = value; } }

    public string UserId { get { return GetString("User Id"); } set { this["User Id"] = value; } }

    public string Password { get { return GetString("Password"); } set { this["Password"] = value; } }

    public string Home { get { return GetString("Home"); } set { this["Home"] = value; } }

    public OracleConnectMode ConnectMode
    {
      get
      {
        string text = GetString("Connect Mode");
        return text.Length == 0 ? OracleConnectMode.Default : (OracleConnectMode)Enum.Parse(typeof(OracleConnectMode), text, true);
      }
      set { this["Connect Mode"] = value.ToString(); }
    }

    /// <summary>Seconds to wait for the listener; 15 where none is named, as LoginInfo reads it.</summary>
    public int ConnectionTimeout { get { return GetInt32("Connection Timeout", 15); } set { this["Connection Timeout"] = value; } }

    public int DefaultCommandTimeout { get { return GetInt32("Default Command Timeout", 0); } set { this["Default Command Timeout"] = value; } }

    public bool Direct { get { return GetBoolean("Direct", false); } set { this["Direct"] = value; } }

    public bool Unicode { get { return GetBoolean("Unicode", false); } set { this["Unicode"] = value; } }

    public bool Pooling { get { return GetBoolean("Pooling", true); } set { this["Pooling"] = value; } }

    public bool Enlist { get { return GetBoolean("Enlist", true); } set { this["Enlist"] = value; } }
  }
}
