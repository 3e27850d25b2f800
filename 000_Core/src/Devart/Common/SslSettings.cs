namespace Devart.Common
{
  /// <summary>The SSL settings of a connection (its "SSL ..." connection string keys).</summary>
  internal class SslSettings : ConnectionOptionSet
  {
    public SslSettings()
    {
    }

    public SslSettings(string cipherList, string caCert, string cert, string key, string tlsProtocol)
    {
      Init("SSL Cipher List", cipherList);
      Init("SSL CA Cert", caCert);
      Init("SSL Cert", cert);
      Init("SSL Key", key);
      Init("SSL TLS Protocol", tlsProtocol);
    }

    public string GetCipherList() { return Get("SSL Cipher List", string.Empty); }
    public string GetCACert() { return Get("SSL CA Cert", string.Empty); }
    public string GetCaCertificate() { return GetCACert(); }
    public string GetCert() { return Get("SSL Cert", string.Empty); }
    public string GetCertificate() { return GetCert(); }
    public string GetKey() { return Get("SSL Key", string.Empty); }
    public string GetTlsProtocol() { return Get("SSL TLS Protocol", string.Empty); }
    public string GetMode() { return Get("SSL Mode", string.Empty); }

    public void AddChangedHandler(SslOptionCallback handler) { AddHandler(handler); }
    public void RemoveChangedHandler(SslOptionCallback handler) { RemoveHandler(handler); }
  }
}
