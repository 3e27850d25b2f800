using System;
using System.Data.Common;
using Devart.Common;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// The logon of an Oracle session (OracleSession.Connect/Open/ChangePassword), read from the
  /// connection string: the server (a host, a host list or a connect descriptor), port, SID or
  /// service name, the user, password, client identifier and the privilege to log on with.
  /// A value the string leaves out is empty (the session then uses its own defaults).
  /// </summary>
  internal class LoginInfo : DbConnectionOptions
  {
    public LoginInfo(string connectionString)
      : base(new DbConnectionStringBuilder { ConnectionString = connectionString ?? string.Empty })
    {
    }

    private string Text(params string[] keys)
    {
      foreach (string key in keys)
      {
        object value;
        if (Builder.TryGetValue(key, out value) && value != null)
          return Convert.ToString(value);
      }
      return string.Empty;
    }

    public string Server { get { return Text("Server", "Data Source"); } }

    public int Port
    {
      get
      {
        int port;
        return int.TryParse(Text("Port"), out port) ? port : 0;
      }
    }

    public string Sid { get { return Text("Sid"); } }

    public string ServiceName { get { return Text("Service Name"); } }

    public string UserId { get { return Text("User Id", "User"); } }

    public string Password { get { return Text("Password"); } }

    /// <summary>Seconds to wait for the listener (15 when the string leaves it out).</summary>
    public int ConnectionTimeout
    {
      get
      {
        int seconds;
        return int.TryParse(Text("Connection Timeout"), out seconds) ? seconds : 15;
      }
    }

    public string ClientId { get { return Text("Client Id"); } }

    /// <summary>Whether the session speaks UTF-16 to the server (the builder's Unicode).</summary>
    public bool Unicode
    {
      get
      {
        bool unicode;
        return bool.TryParse(Text("Unicode"), out unicode) && unicode;
      }
    }

    public OracleConnectMode ConnectMode
    {
      get
      {
        string text = Text("Connect Mode");
        return text.Length == 0 ? OracleConnectMode.Default : (OracleConnectMode)Enum.Parse(typeof(OracleConnectMode), text, true);
      }
    }
  }
}
