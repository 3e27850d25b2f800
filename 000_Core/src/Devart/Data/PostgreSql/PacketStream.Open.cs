using System;
using System.IO;
using System.Text;
using Devart.Common;

namespace Devart.Data.PostgreSql
{
  /// <summary>
  /// The half of the PostgreSQL packet stream that opens it (the rest stands in 101's _lobjs.cs): a TCP connection
  /// to the server (through the proxy when one is set, with the connection timeout), and, when the SSL options ask
  /// for it, the SSL request and the TLS handshake; and the read of a run of bytes. SSH tunnels are not available (see
  /// Devart.Security.Ssh.SshSession).
  /// </summary>
  internal sealed partial class PacketStream
  {
    public PacketStream(string host, int port, Encoding encoding, int timeout, ClientInfo sslOptions, ClientCertificateOptions sshOptions, ConnectionParameters validator, CertificateSet selector, ProtocolLog proxy, int sendTimeout, bool largeReceiveBuffer)
    {
      if (sshOptions != null)
        throw new NotSupportedException(string.Format("SSH tunnels are not available: no SSH client to connect to {0}:{1}.", host, port));
      this.encoding = encoding;
      readBuffer = new byte[8];
      outputBuffer = new MemoryStream(DefaultBufferSize);
      messageStart = -1;
      RawSocket socket = new RawSocket(host, port, largeReceiveBuffer ? DefaultBufferSize : 0, 0);
      socket.SetSettings(proxy);
      socket.ConnectRetries = timeout > 0 ? timeout * 1000 : 0;
      bool ssl = sslOptions != null && sslOptions.GetSslMode() != SslMode.Disable;
      global::Devart.Common.ConnectionBase opened = ssl ? (global::Devart.Common.ConnectionBase)new SslClientStream(socket, host, validator, selector) : socket;
      try
      {
        opened.Open();
        connection = opened;
        transport = opened.GetStream();
        if (ssl)
        {
          NegotiateSsl(sslOptions);
          FlushTransport();
          sslEnabled = true;
        }
      }
      catch (Exception e)
      {
        Reset();
        HandleIoError(e);
        throw;
      }
    }

    /// <summary>The next count bytes of the message.</summary>
    public byte[] ReadBytes(int count)
    {
      byte[] result = new byte[count];
      ReadBytes(result, 0, count);
      return result;
    }
  }
}
