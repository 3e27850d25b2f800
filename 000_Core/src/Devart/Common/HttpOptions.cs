namespace Devart.Common
{
  /// <summary>The HTTP tunnel settings of a connection (its "HTTP ..." connection string keys).</summary>
  internal class HttpOptions : ConnectionOptionSet
  {
    public HttpOptions()
    {
    }

    public HttpOptions(string url, string user, string password, string host, int port, int maxConnectionAge, bool strictContentLength, int contentLength, int keepAlive, bool base64)
    {
      Init("HTTP Url", url);
      Init("HTTP User", user);
      Init("HTTP Password", password);
      Init("HTTP Host", host);
      Init("HTTP Port", port);
      Init("HTTP Max Connection Age", maxConnectionAge);
      Init("HTTP Strict Content Length", strictContentLength);
      Init("HTTP Content Length", contentLength);
      Init("HTTP Keep Alive", keepAlive);
      Init("HTTP Base64", base64);
    }

    /// <summary>The settings as the physical connection reads them: the tunnel's address and sign-in, its proxy, compression and timeout.</summary>
    public HttpOptions(string url, string user, string password, string proxyHost, int proxyPort, string proxyUser, string proxyPassword, string proxyDomain, int compression, int timeout)
    {
      Init("HTTP Url", url);
      Init("HTTP User", user);
      Init("HTTP Password", password);
      Init("HTTP Proxy Host", proxyHost);
      Init("HTTP Proxy Port", proxyPort);
      Init("HTTP Proxy User", proxyUser);
      Init("HTTP Proxy Password", proxyPassword);
      Init("HTTP Proxy Domain", proxyDomain);
      Init("HTTP Compression", compression);
      Init("HTTP Timeout", timeout);
    }

    public string GetUrl() { return Get("HTTP Url", string.Empty); }
    public string GetUser() { return Get("HTTP User", string.Empty); }
    public string GetPassword() { return Get("HTTP Password", string.Empty); }
    public string GetHost() { return Get("HTTP Host", string.Empty); }
    public int GetPort() { return Get("HTTP Port", 8888); }
    public int GetMaxConnectionAge() { return Get("HTTP Max Connection Age", 300); }
    public bool GetStrictContentLength() { return Get("HTTP Strict Content Length", true); }
    public int GetContentLength() { return Get("HTTP Content Length", 65536); }
    public int GetKeepAlive() { return Get("HTTP Keep Alive", 1); }
    public bool GetBase64() { return Get("HTTP Base64", false); }

    public void AddChangedHandler(HttpOptionCallback handler) { AddHandler(handler); }
    public void RemoveChangedHandler(HttpOptionCallback handler) { RemoveHandler(handler); }
  }
}
