using System;
using Devart.Common;

namespace Devart.Data.MySql
{
  /// <summary>
  /// The options of a MySQL connection, read from its connection string under the names the
  /// connection writes them with (SetConnectionParam), each with the value it takes when the
  /// string leaves it out.
  /// </summary>
  internal class MySqlOptions : DbConnectionOptions
  {
    /// <summary>Process-wide: binary columns are read as text (their converters' cache is keyed on it).</summary>
    public static bool BinaryAsString;

    /// <summary>Process-wide: unsigned columns are read as the framework's unsigned types.</summary>
    public static bool UnionTypes;

    private readonly MySqlConnectionStringBuilder values;

    public MySqlOptions(string connectionString)
      : this(new MySqlConnectionStringBuilder(connectionString))
    {
    }

    private MySqlOptions(MySqlConnectionStringBuilder values)
      : base(values)
    {
      this.values = values;
    }

    private string Text(string key, string defaultValue) { return values.GetString(key, defaultValue); }
    private int Number(string key, int defaultValue) { return values.GetInt32(key, defaultValue); }
    private bool Flag(string key, bool defaultValue) { return values.GetBoolean(key, defaultValue); }

    public string GetHost() { return Text("Host", "localhost"); }
    public int GetPort() { return Number("Port", 3306); }
    public string GetUserId() { return Text("User Id", string.Empty); }
    public string GetPassword() { return Text("Password", string.Empty); }
    public string GetDatabase() { return Text("Database", string.Empty); }
    public int GetConnectionTimeout() { return Number("Connection Timeout", 15); }
    public int GetDefaultCommandTimeout() { return Number("Default Command Timeout", 30); }
    public bool GetPooling() { return Flag("Pooling", true); }
    public bool GetEnlist() { return Flag("Enlist", true); }
    public bool GetResetConnection() { return Flag("Reset Connection", false); }
    public int GetPingInterval() { return Number("Ping Interval", 0); }
    public bool GetCompress() { return Flag("Compress", false); }
    public bool GetDirect() { return Flag("Direct", true); }
    public bool GetEmbedded() { return Flag("Embedded", false); }
    public bool GetInteractive() { return Flag("Interactive", false); }
    public bool GetUnicode() { return Flag("Unicode", false); }
    public string GetCharacterSet() { return Text("Character Set", string.Empty); }
    public string GetCharset() { return GetCharacterSet(); }
    public string GetSqlMode() { return Text("Sql Mode", string.Empty); }
    public bool GetIgnorePrepare() { return Flag("Ignore Prepare", false); }
    public bool GetCheckParameters() { return Flag("Check Parameters", true); }
    public bool GetResultPending() { return Flag("Result Pending", false); }
    public bool GetAllowUserVariables() { return Flag("Allow User Variables", false); }
    public bool GetFoundRows() { return Flag("Found Rows", false); }

    public MySqlProtocol GetProtocol()
    {
      string value = Text("Protocol", null);
      return string.IsNullOrEmpty(value) ? MySqlProtocol.Tcp : (MySqlProtocol)Enum.Parse(typeof(MySqlProtocol), value, true);
    }

    /// <summary>Whether the transport encrypts: SSL, SSH, or HTTP over SSL.</summary>
    public bool GetSecureConnection()
    {
      MySqlProtocol protocol = GetProtocol();
      return protocol == MySqlProtocol.Ssl || protocol == MySqlProtocol.Ssh || protocol == MySqlProtocol.HttpSsl;
    }

    public string GetSshHost() { return Text("SSH Host", string.Empty); }
    public int GetSshPort() { return Number("SSH Port", 22); }
    public string GetSshUser() { return Text("SSH User", string.Empty); }
    public string GetSshPassword() { return Text("SSH Password", string.Empty); }
    public string GetSshCipherList() { return Text("SSH Cipher List", string.Empty); }
    public string GetSshHmacList() { return Text("SSH Hmac List", string.Empty); }
    public string GetSshPrivateKey() { return Text("SSH Private Key", string.Empty); }
    public string GetSshPassphrase() { return Text("SSH Passphrase", string.Empty); }
    public string GetSshHostKey() { return Text("SSH Host Key", string.Empty); }
    public bool GetSshStrictHostKeyChecking() { return Flag("SSH Strict Host Key Checking", false); }

    public SshAuthenticationType GetSshAuthenticationType()
    {
      string value = Text("SSH Authentication Type", null);
      return string.IsNullOrEmpty(value) ? SshAuthenticationType.Password : (SshAuthenticationType)Enum.Parse(typeof(SshAuthenticationType), value, true);
    }

    public string GetSslCipherList() { return Text("SSL Cipher List", string.Empty); }
    public string GetSslCACert() { return Text("SSL CA Cert", string.Empty); }
    public string GetSslCert() { return Text("SSL Cert", string.Empty); }
    public string GetSslKey() { return Text("SSL Key", string.Empty); }
    public string GetSslTlsProtocol() { return Text("SSL TLS Protocol", string.Empty); }

    public string GetProxyHost() { return Text("Proxy Host", string.Empty); }
    public int GetProxyPort() { return Number("Proxy Port", 3128); }
    public string GetProxyUser() { return Text("Proxy User", string.Empty); }
    public string GetProxyPassword() { return Text("Proxy Password", string.Empty); }

    public string GetHttpUrl() { return Text("HTTP Url", string.Empty); }
    public string GetHttpUser() { return Text("HTTP User", string.Empty); }
    public string GetHttpUserName() { return GetHttpUser(); }
    public string GetHttpPassword() { return Text("HTTP Password", string.Empty); }
    public bool GetHttpBase64() { return Flag("HTTP Base64", false); }
    public string GetHttpHost() { return Text("HTTP Host", string.Empty); }
    public int GetHttpPort() { return Number("HTTP Port", 8888); }
    public int GetHttpMaxConnectionAge() { return Number("HTTP Max Connection Age", 300); }
    public bool GetHttpStrictContentLength() { return Flag("HTTP Strict Content Length", true); }
    public int GetHttpContentLength() { return Number("HTTP Content Length", 65536); }
    public int GetHttpKeepAlive() { return Number("HTTP Keep Alive", 1); }
    public string GetHttpProxyHost() { return Text("HTTP Proxy Host", string.Empty); }
    public int GetHttpProxyPort() { return Number("HTTP Proxy Port", 3128); }
    public string GetHttpProxyUser() { return Text("HTTP Proxy User", string.Empty); }
    public string GetHttpProxyPassword() { return Text("HTTP Proxy Password", string.Empty); }
    public string GetHttpProxyDomain() { return Text("HTTP Proxy Domain", string.Empty); }
    public int GetHttpCompression() { return Number("HTTP Compression", 0); }
    public int GetHttpTimeout() { return Number("HTTP Timeout", 15); }
  }
}
