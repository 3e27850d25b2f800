namespace Devart.Common
{
  /// <summary>
  /// What an HTTP tunnel stream needs: the tunnel script's URL, its user and password, whether the
  /// tunnel's data is zlib-compressed, and the timeout.
  /// </summary>
  internal class HttpTunnelOptions
  {
    private readonly string url;
    private readonly string user;
    private readonly string password;
    private readonly bool compression;
    private readonly int timeout;

    public HttpTunnelOptions(string url, string user, string password, bool compression, int timeout)
    {
      this.url = url;
      this.user = user;
      this.password = password;
      this.compression = compression;
      this.timeout = timeout;
    }

    public string a() { return url; }
    public string b() { return user; }
    public string c() { return password; }
    public bool d() { return compression; }
    public int e() { return timeout; }
  }
}
