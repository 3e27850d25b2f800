/*
 * Mutable settings for one TLS endpoint, with a plain getter and setter per field. The full
 * constructor routes every argument through its setter, and the two shorter ones supply defaults
 * for the rest. Clone builds a new instance from the getters, so the copy's fields can be changed
 * independently while it shares the same certificate and delegate objects.
 */
using System;
using Devart.Cryptography;
using Devart.Common;

namespace Devart.Security.SSL
{
  internal class SslOptions : ICloneable
  {
    private ConnectionEnd endpoint;
    private Devart.Security.Certificate certificate;
    private CertificateVerification verification;
    private ClientCertRequest clientCertRequest;
    /// <summary>
    /// SslClientStream fills this with VerifyRemoteCertificate when CA certificates are loaded.
    /// </summary>
    private ClientCertSelector clientCertSelector;
    /// <summary>
    /// SslClientStream fills this with SelectClientCertificate when a client certificate is loaded.
    /// </summary>
    private RemoteValidator remoteValidator;
    /// <summary>
    /// SslClientStream never sets this, so it stays null from these constructors unless
    /// SetTargetHost is called.
    /// </summary>
    private string targetHost;
    private HandshakeMode handshakeMode;
    private CipherSuites cipherSuites;
    private TlsVersion tlsVersion;

    public SslOptions(ConnectionEnd endpoint, Devart.Security.Certificate certificate, CertificateVerification verification, ClientCertRequest clientCertRequest, ClientCertSelector clientCertSelector, string targetHost, HandshakeMode handshakeMode, CipherSuites cipherSuites, RemoteValidator remoteValidator, TlsVersion tlsVersion)
    {
      this.SetEndpoint(endpoint);
      this.SetCertificate(certificate);
      this.SetVerification(verification);
      this.SetClientCertRequest(clientCertRequest);
      this.SetClientCertSelector(clientCertSelector);
      this.SetTargetHost(targetHost);
      this.SetHandshakeMode(handshakeMode);
      this.SetCipherSuites(cipherSuites);
      this.SetRemoteValidator(remoteValidator);
      this.SetTlsVersion(tlsVersion);
    }

    /// <summary>
    /// Defaults are ClientCertRequest.b, no selector or validator, no target host, HandshakeMode.a,
    /// CipherSuites.m and TlsVersion.b. TlsVersion.b is also what
    /// SslClientStream.SetProtocolVersion chooses for null or "1.1".
    /// </summary>
    public SslOptions(ConnectionEnd endpoint, Devart.Security.Certificate certificate, CertificateVerification verification)
      : this(endpoint, certificate, verification, ClientCertRequest.b, (ClientCertSelector) null, (string) null, HandshakeMode.a, CipherSuites.m, (RemoteValidator) null, TlsVersion.b)
    {
    }

    /// <summary>
    /// Uses the same defaults with no certificate and CertificateVerification.b; SslClientStream
    /// builds both of its option sets this way.
    /// </summary>
    public SslOptions(ConnectionEnd endpoint)
      : this(endpoint, (Devart.Security.Certificate) null, CertificateVerification.b, ClientCertRequest.b, (ClientCertSelector) null, (string) null, HandshakeMode.a, CipherSuites.m, (RemoteValidator) null, TlsVersion.b)
    {
    }

    public ConnectionEnd GetEndpoint()
    {
      return this.endpoint;
    }

    public void SetEndpoint(ConnectionEnd value)
    {
      this.endpoint = value;
    }

    public Devart.Security.Certificate GetCertificate()
    {
      return this.certificate;
    }

    public void SetCertificate(Devart.Security.Certificate value)
    {
      this.certificate = value;
    }

    public CertificateVerification GetVerification()
    {
      return this.verification;
    }

    public void SetVerification(CertificateVerification value)
    {
      this.verification = value;
    }

    public ClientCertRequest GetClientCertRequest()
    {
      return this.clientCertRequest;
    }

    public void SetClientCertRequest(ClientCertRequest value)
    {
      this.clientCertRequest = value;
    }

    public ClientCertSelector GetClientCertSelector()
    {
      return this.clientCertSelector;
    }

    public void SetClientCertSelector(ClientCertSelector value)
    {
      this.clientCertSelector = value;
    }

    public RemoteValidator GetRemoteValidator()
    {
      return this.remoteValidator;
    }

    public void SetRemoteValidator(RemoteValidator value)
    {
      this.remoteValidator = value;
    }

    public string GetTargetHost()
    {
      return this.targetHost;
    }

    public void SetTargetHost(string value)
    {
      this.targetHost = value;
    }

    public HandshakeMode GetHandshakeMode()
    {
      return this.handshakeMode;
    }

    public void SetHandshakeMode(HandshakeMode value)
    {
      this.handshakeMode = value;
    }

    public CipherSuites GetCipherSuites()
    {
      return this.cipherSuites;
    }

    public void SetCipherSuites(CipherSuites value)
    {
      this.cipherSuites = value;
    }

    public TlsVersion GetTlsVersion()
    {
      return this.tlsVersion;
    }

    public void SetTlsVersion(TlsVersion value)
    {
      this.tlsVersion = value;
    }

    public object Clone()
    {
      return (object) new SslOptions(this.GetEndpoint(), this.GetCertificate(), this.GetVerification(), this.GetClientCertRequest(), this.GetClientCertSelector(), this.GetTargetHost(), this.GetHandshakeMode(), this.GetCipherSuites(), this.GetRemoteValidator(), this.GetTlsVersion());
    }
  }
}
