namespace Devart.Common
{
  /// <summary>A proxy the connection goes through (its "Proxy ..." connection string keys).</summary>
  internal class LoginInfo : ConnectionOptionSet
  {
    public LoginInfo()
    {
    }

    public LoginInfo(string host, int port, string user, string password)
    {
      Init("Proxy Host", host);
      Init("Proxy Port", port);
      Init("Proxy User", user);
      Init("Proxy Password", password);
    }

    public string GetHost() { return Get("Proxy Host", string.Empty); }
    public int GetPort() { return Get("Proxy Port", 3128); }
    public string GetUser() { return Get("Proxy User", string.Empty); }
    public string GetPassword() { return Get("Proxy Password", string.Empty); }
    public string a() { return GetHost(); }
    public int b() { return GetPort(); }
    public string c() { return GetUser(); }
    public string d() { return GetPassword(); }

    public void AddChangedHandler(LoginInfoCallback handler) { AddHandler(handler); }
    public void RemoveChangedHandler(LoginInfoCallback handler) { RemoveHandler(handler); }
  }
}
