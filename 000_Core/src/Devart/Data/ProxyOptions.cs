namespace Devart.Data
{
  /// <summary>
  /// The proxy settings of a cloud provider's connection string (SqlShimConnectionStringBuilder keeps
  /// one; ConnectionOptions reads the values under the keywords g, h, i and j).
  /// </summary>
  internal sealed class ProxyOptions
  {
    internal const string g = "Proxy Host";
    internal const string h = "Proxy Port";
    internal const string i = "Proxy User";
    internal const string j = "Proxy Password";

    public ProxyOptions(string host, int port, string user, string password)
    {
      Host = host;
      Port = port;
      User = user;
      Password = password;
    }

    public string Host { get; set; }

    public int Port { get; set; }

    public string User { get; set; }

    public string Password { get; set; }
  }
}
