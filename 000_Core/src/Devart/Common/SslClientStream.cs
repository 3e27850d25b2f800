using System;
using System.IO;
using System.Net.Security;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;

namespace Devart.Common
{
  /// <summary>
  /// A connection that runs TLS over another connection (the PostgreSQL packet stream's, after the server agreed to
  /// SSL). The provider's own TLS engine is in no file of the tree, so the framework's SslStream does the handshake
  /// and the records: until InitializeCrypto the bytes pass through in plain (the SSL request and its answer), then
  /// all reads and writes go through TLS. The server's certificate is accepted by the provider's validator when one
  /// is given, else checked by the framework.
  /// </summary>
  internal class SslClientStream : BufferedConnection
  {
    private readonly ConnectionBase connection;
    private readonly string targetHost;
    private readonly ConnectionParameters validator;
    private readonly CertificateSet selector;
    private SslStream ssl;
    private bool optionsApplied;

    public SslClientStream(ConnectionBase connection, string targetHost, ConnectionParameters validator, CertificateSet selector)
    {
      this.connection = connection;
      this.targetHost = targetHost;
      this.validator = validator;
      this.selector = selector;
    }

    /// <summary>The connection that TLS runs over.</summary>
    public ConnectionBase GetConnection()
    {
      return connection;
    }

    /// <summary>Set once the server agreed to SSL: the next InitializeCrypto runs the handshake.</summary>
    public void SetOptionsApplied(bool value)
    {
      optionsApplied = value;
    }

    /// <summary>Runs the TLS handshake over the connection (once, after the server agreed to SSL).</summary>
    public void InitializeCrypto()
    {
      if (!optionsApplied || ssl != null)
        return;
      ssl = new SslStream(connection.GetStream(), false, ValidateServer, SelectClient);
      ssl.AuthenticateAsClient(targetHost ?? string.Empty, null, SslProtocols.Tls12, false);
    }

    private bool ValidateServer(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
    {
      if (validator != null)
        return validator(certificate, chain);
      return errors == SslPolicyErrors.None;
    }

    private X509Certificate SelectClient(object sender, string host, X509CertificateCollection local, X509Certificate remote, string[] issuers)
    {
      return selector != null ? selector(local) : null;
    }

    protected override void OpenConnection()
    {
      connection.Open();
    }

    protected override int ReadBytes(byte[] buffer, int offset, int count)
    {
      return ssl != null ? ssl.Read(buffer, offset, count) : connection.Read(buffer, offset, count);
    }

    protected override void OnWrite(byte[] buffer, int offset, int count)
    {
      if (ssl != null)
        ssl.Write(buffer, offset, count);
      else
        connection.Write(buffer, offset, count);
    }

    protected override void OnClose()
    {
      if (ssl != null)
        ssl.Dispose();
      ssl = null;
      connection.Close();
    }

    public override bool IsOpen
    {
      get { return connection.IsOpen; }
    }
  }
}
