namespace Devart.Common
{
  /// <summary>
  /// The HTTP proxy a connection goes through: host, port, user and password, kept under the
  /// connection string keys g, h, i and j ("Proxy Host", "Proxy Port", "Proxy User", "Proxy
  /// Password"). A change is told to the handlers (the connection writes it to its connection
  /// string); the raw socket reads the four values under their short names a to d.
  /// </summary>
  internal class ProtocolLog
  {
    public const string g = "Proxy Host";
    public const string h = "Proxy Port";
    public const string i = "Proxy User";
    public const string j = "Proxy Password";
    public const int DefaultPort = 3128;

    private string host;
    private int port;
    private string user;
    private string password;
    private ProxyOptionsChangedHandler changed;

    public ProtocolLog()
      : this(string.Empty, DefaultPort, string.Empty, string.Empty)
    {
    }

    public ProtocolLog(string host, int port, string user, string password)
    {
      this.host = host ?? string.Empty;
      this.port = port;
      this.user = user ?? string.Empty;
      this.password = password ?? string.Empty;
    }

    /// <summary>True when a proxy host is given.</summary>
    public bool IsInitialized
    {
      get { return host.Length > 0; }
    }

    /// <summary>True while every option holds its default (no host, port 3128, no user or password).</summary>
    public bool IsDefault()
    {
      return host.Length == 0 && port == DefaultPort && user.Length == 0 && password.Length == 0;
    }

    public string GetHost()
    {
      return host;
    }

    public void SetHost(string value)
    {
      host = value ?? string.Empty;
      OnChanged(g, host);
    }

    public int GetPort()
    {
      return port;
    }

    public void SetPort(int value)
    {
      port = value;
      OnChanged(h, port);
    }

    public string GetUser()
    {
      return user;
    }

    public void SetUser(string value)
    {
      user = value ?? string.Empty;
      OnChanged(i, user);
    }

    public string GetPassword()
    {
      return password;
    }

    public void SetPassword(string value)
    {
      password = value ?? string.Empty;
      OnChanged(j, password);
    }

    internal string a()
    {
      return host;
    }

    internal int b()
    {
      return port;
    }

    internal string c()
    {
      return user;
    }

    internal string d()
    {
      return password;
    }

    internal void AddChangedHandler(ProxyOptionsChangedHandler value)
    {
      changed += value;
    }

    internal void RemoveChangedHandler(ProxyOptionsChangedHandler value)
    {
      changed -= value;
    }

    private void OnChanged(string key, object value)
    {
      if (changed != null)
        changed(key, value);
    }
  }
}
