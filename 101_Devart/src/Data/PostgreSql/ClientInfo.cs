using System;
using System.ComponentModel;
using System.Security;

namespace Devart.Data.PostgreSql
{
  /// <summary>
  /// Options that are necessary to establish a connection through SSL.
  /// </summary>
  [TypeConverter(typeof(SslOptionsConverter))]
  internal sealed class ClientInfo
  {
    /// <summary>
    /// String options start as null. Every getter reports null as string.Empty, so outside code
    /// never sees null for these.
    /// </summary>
    private string cipherList = null;
    private string caCert = null;
    private string cert = null;
    private string key = null;
    /// <summary>
    /// Only the six-argument constructor sets the mode. The other constructors leave it at the
    /// enum's default value.
    /// </summary>
    private SslMode sslMode;
    private string tlsProtocol = null;

    /// <summary>
    /// One multicast delegate. Every handler is called synchronously with the option name and its
    /// new value.
    /// </summary>
    SslOptionsChangedHandler propertyChangedEvent;

    /// <summary>
    /// </summary>
    public ClientInfo()
    {
    }

    /// <summary>
    /// </summary>
    /// <param name="caCert">CA Certificate file</param>
    public ClientInfo(string caCert)
    {
      this.caCert = caCert;
    }

    /// <summary>
    /// </summary>
    /// <param name="caCert">CA Certificate file</param>
    /// <param name="cert">SSL Certificate file</param>
    /// <param name="key">SSL Key file</param>
    public ClientInfo(string caCert, string cert, string key)
    {
      this.caCert = caCert;
      this.cert = cert;
      this.key = key;
    }

    /// <summary>
    /// </summary>
    /// <param name="caCert">CA Certificate file</param>
    /// <param name="cert">SSL Certificate file</param>
    /// <param name="key">SSL Key file</param>
    /// <param name="cipherList">SSL Cipher List</param>
    public ClientInfo(string cipherList, string caCert, string cert, string key)
    {
      this.caCert = caCert;
      this.cipherList = cipherList;
      this.cert = cert;
      this.key = key;
    }

    /// <summary>
    /// </summary>
    /// <param name="caCert">CA Certificate file</param>
    /// <param name="cert">SSL Certificate file</param>
    /// <param name="key">SSL Key file</param>
    /// <param name="cipherList">SSL Cipher List</param>
    /// <param name="sslMode">SSL Mode</param>
    /// <param name="tlsProtocol">TLS Protocol</param>
    public ClientInfo(string cipherList, string caCert, string cert, string key, SslMode sslMode, string tlsProtocol)
    {
      this.caCert = caCert;
      this.cipherList = cipherList;
      this.cert = cert;
      this.key = key;
      this.sslMode = sslMode;
      this.tlsProtocol = tlsProtocol;
    }

    /// <summary>
    /// Specifies whether SSL/TLS encrypted connections are to be used for connecting to the PostgreSQL server.
    /// </summary>
    public SslMode GetSslMode()
    {
      return sslMode; 
    }

    /// <summary>
    /// The change event fires only when the value actually differs, so setting the same mode again
    /// notifies no one.
    /// </summary>
    public void SetSslMode(SslMode value)
    {
      if (GetSslMode() != value)
      {
        sslMode = value;
        ChangeProperty("SSLMode", value);
      }
    }

    /// <summary>
    /// The cipher list of SSL/TLS.
    /// </summary>
    public string GetSslCipherList()
    {
      if (cipherList == null)
        return string.Empty;
      return cipherList;
    }

    public void SetSslCipherList(string value)
    {
      // The comparison goes through the getter, so a null field counts as empty. Setting "" over
      // null stores nothing and raises no event. Setting null over a non-empty value stores null
      // and raises the event with null.
      if (GetSslCipherList() != value)
      {
        cipherList = value;
        ChangeProperty("SSL Cipher List", value);
      }
    }

    /// <summary>
    /// The certificate file for the PostgreSQL connection.
    /// </summary>
    public string GetSslCaCert()
    {
      if (caCert == null)
        return string.Empty;
      return caCert;
    }

    public void SetSslCaCert(string value)
    {
      if (GetSslCaCert() != value)
      {
        caCert = value;
        ChangeProperty("SSL CA Cert", value);
      }
    }

    /// <summary>
    /// The SSL/TLS connection certificate.
    /// </summary>
    public string GetSslCert()
    {
      if (cert == null)
        return string.Empty;
      return cert;
    }

    public void SetSslCert(string value)
    {
      if (GetSslCert() != value)
      {
        cert = value;
        ChangeProperty("SSL Cert", value);
      }
    }

    /// <summary>
    /// The SSL/TLS connection key.
    /// </summary>
    public string GetSslKey()
    {
      if (key == null)
        return string.Empty;
      return key;
    }

    public void SetSslKey(string value)
    {
      if (GetSslKey() != value)
      {
        key = value;
        ChangeProperty("SSL Key", value);
      }
    }

    /// <summary>
    /// Allows specification of the supported TLS protocols for the session.
    /// </summary>
    public string GetSslTlsProtocol()
    {
      if (tlsProtocol == null)
        return string.Empty;
      return tlsProtocol;
    }

    public void SetSslTlsProtocol(string value)
    {
      if (GetSslTlsProtocol() != value)
      {
        tlsProtocol = value;
        ChangeProperty("SSL TLS Protocol", value);
      }
    }

    /// <summary>
    /// Returns a <see cref="System.String"/> that represents the current <see cref="Devart.Data.PostgreSql.ClientInfo"/>.
    /// </summary>
    /// <returns>A <see cref="System.String"/> that represents the current <see cref="Devart.Data.PostgreSql.ClientInfo"/>.</returns>
    public override string ToString()
    {
      return "SslOptions";
    }

    /// <summary>
    /// Returns true as soon as any option differs from its default, meaning a non-empty string or a
    /// mode other than Disable. It returns false only when every option is still at its default.
    /// </summary>
    internal bool IsEmpty()
    {
      return
        !(GetSslCipherList() == string.Empty &&
          GetSslCaCert() == string.Empty &&
          GetSslCert() == string.Empty &&
          GetSslKey() == string.Empty &&
          GetSslMode() == SslMode.Disable &&
          GetSslTlsProtocol() == string.Empty);
    }

    /// <summary>
    /// The null check is needed because invoking a delegate with no handlers throws
    /// NullReferenceException.
    /// </summary>
    private void ChangeProperty(string name, object value)
    {
      if (propertyChangedEvent != null)
        propertyChangedEvent(name, value);
    }

    internal void AddChangedHandler(SslOptionsChangedHandler value)
    {
      propertyChangedEvent += value;
    }

    /// <summary>
    /// Removing a handler that was never added leaves the list unchanged.
    /// </summary>
    internal void RemoveChangedHandler(SslOptionsChangedHandler value)
    {
      propertyChangedEvent -= value;
    }
  }
}
