/*
 * Opens a TCP connection, either directly to the stored host and port or through an HTTP proxy
 * tunnel set up with a CONNECT request. It then serves reads and writes from the resulting network
 * stream. OpenStream is reached through ProxyStreamBase's sealed OpenConnection. Both paths
 * connect through ConnectSocket, which applies the stored timeout, buffer size and socket option.
 * OnClose clears the stream, and reads and writes then fail until the connection is reopened.
 */
using Devart.Common;
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;

namespace Devart.Common
{
  internal class RawSocket : ProxyStreamBase
  {
    public RawSocket(string host, int port)
      : this(host, port, 0, 0)
    {
    }

    /// <summary>
    /// A zero buffer size or socket option keeps the socket defaults. Finalization is suppressed
    /// here for this object.
    /// </summary>
    public RawSocket(string host, int port, int receiveBufferSize, int socketOption)
    {
      this.host = host;
      this.port = port;
      this.receiveBufferSize = receiveBufferSize;
      this.socketOption = socketOption;
      GC.SuppressFinalize((object) this);
    }

    public bool GetDeferConnect()
    {
      return this.deferConnect;
    }

    public void SetDeferConnect(bool value)
    {
      this.deferConnect = value;
    }

    protected override void OpenStream(bool useProxy)
    {
      if (useProxy)
        this.stream = this.ConnectThroughProxy();
      else
        this.stream = this.ConnectSocket(this.host, this.port);
      GC.SuppressFinalize((object) this.stream);
    }

    /// <summary>
    /// Connects to the endpoint given by the settings' a() and b(), wrapping any failure in
    /// ProxyException. The CONNECT request then names this.host and this.port as the tunnel target.
    /// </summary>
    private Stream ConnectThroughProxy()
    {
      try
      {
        this.stream = this.ConnectSocket(this.GetSettings().a(), this.GetSettings().b());
      }
      catch (Exception ex)
      {
        throw new ProxyException(ex);
      }
      Encoding encoding = Encoding.Default;
      // A non-empty c() makes the c():d() pair a Base64 Basic Proxy-Authorization header on an
      // HTTP/1.1 request; otherwise a plain HTTP/1.0 request is sent.
      if (!string.IsNullOrEmpty(this.GetSettings().c()))
      {
        byte[] bytes = encoding.GetBytes(this.GetSettings().c() + ":" + this.GetSettings().d());
        string str1 = Convert.ToBase64String(bytes, 0, bytes.Length);
        string str2 = str1;
        byte[] buffer = encoding.GetBytes(string.Format("CONNECT {0}:{1} HTTP/1.1\r\nUser-Agent: {3}\r\nProxy-Authorization: Basic {2}\r\n\r\n", (object) this.host, (object) this.port, (object) str2, (object) this.Label2));
        this.stream.Write(buffer, 0, buffer.Length);
      }
      else
      {
        byte[] buffer = encoding.GetBytes(string.Format("CONNECT {0}:{1} HTTP/1.0\r\nUser-Agent: {2}\r\n\r\n", (object) this.host, (object) this.port, (object) this.Label2));
        this.stream.Write(buffer, 0, buffer.Length);
      }
      // One Read of up to 2000 bytes is taken as the whole reply. Errors from this Read propagate
      // unwrapped, but an empty reply or a rejected status becomes a ProxyException.
      byte[] response = new byte[2000];
      int count = this.stream.Read(response, 0, response.Length);
      try
      {
        if (count == 0)
          throw new ApplicationException("Proxy returned no data.");
        this.CheckProxyResponse(response);
        return this.stream;
      }
      catch (Exception ex)
      {
        throw new ProxyException(ex);
      }
    }

    private void CheckProxyResponse(byte[] response)
    {
      // Checks the first "HTTP/version status" pair found in the reply. "HTTP/1.1 200 Connection
      // established" passes, "HTTP/1.0 407" throws "HTTP error 407", and "HTTP/2 200" fails the
      // version test.
      Match match = new Regex("HTTP/([0-9.]+)\\s(\\d+)").Match(Encoding.ASCII.GetString(response));
      if (!match.Success || match.Groups.Count != 3)
        throw new InvalidOperationException("Invalid response received.");
      string str1 = match.Groups[1].Value;
      if (str1 != "1.1" && str1 != "1.0")
        throw new InvalidOperationException("Unknown HTTP version: " + str1 + ". Only HTTP 1.1 and 1.0 are supported.");
      string str2 = match.Groups[2].Value;
      if (str2 != "200")
        throw new InvalidOperationException("HTTP error " + str2);
    }

    private Stream ConnectSocket(string host, int port)
    {
      // In deferred mode the client is created unconnected, then connected by IPAddress when the
      // host parses as one, or by name otherwise. Otherwise the TcpClient constructor connects at
      // once.
      if (this.GetDeferConnect())
      {
        this.tcpClient = new TcpClient();
        if (!System.Net.IPAddress.TryParse(host, out _))
        {
          this.tcpClient.Connect(host, port);
        }
        else
        {
          this.tcpClient.Connect(System.Net.IPAddress.Parse(host), port);
        }
      }
      else
        this.tcpClient = new TcpClient(host, port);
      // Nagle's algorithm is turned off. A timeout set before connecting is applied here, where 0
      // means no timeout. Only positive buffer size and socket option values override the
      // defaults.
      this.tcpClient.NoDelay = true;
      this.tcpClient.ReceiveTimeout = this.receiveTimeout;
      if (this.receiveBufferSize > 0)
        this.tcpClient.ReceiveBufferSize = this.receiveBufferSize;
      if (this.socketOption > 0)
        SocketOptions.a(this.tcpClient.Client, this.socketOption);
      GC.SuppressFinalize((object) this.tcpClient.Client);
      return this.tcpClient.GetStream();
    }

    protected override void OnClose()
    {
      if (this.tcpClient != null)
        this.tcpClient.Close();
      this.stream = (Stream) null;
    }

    protected override int ReadBytes(byte[] buffer, int offset, int count)
    {
      if (this.stream == null)
        throw new InvalidOperationException("Stream not opened.");
      try
      {
        return this.stream.Read(buffer, offset, count);
      }
      catch (Exception ex)
      {
        // A socket-level timeout becomes a TimeoutException with a message looked up by key. Other
        // exceptions propagate.
        if (this.ShouldRetry(ex))
          throw new TimeoutException(Devart.Data.PostgreSql94180.ExceptionMessages.cdt("Timeout_Exception"), ex);
        throw ex;
      }
    }

    /// <summary>
    /// Only an IOException wrapping a SocketException with the TimedOut code qualifies. A bare
    /// SocketException returns false.
    /// </summary>
    protected override bool ShouldRetry(Exception exception)
    {
      IOException ioException = exception as IOException;
      if (ioException != null && ioException.InnerException as SocketException != null && ((SocketException) ioException.InnerException).SocketErrorCode == SocketError.TimedOut)
        return true;
      return false;
    }

    protected override void OnWrite(byte[] buffer, int offset, int count)
    {
      if (this.stream == null)
        throw new InvalidOperationException("Stream not opened.");
      this.stream.Write(buffer, offset, count);
    }

    /// <summary>
    /// Gets and sets the receive timeout. The getter refreshes the field from a live client, and
    /// the setter also applies the value to it.
    /// </summary>
    public override int ConnectRetries
    {
      get
      {
        if (this.tcpClient != null)
          this.receiveTimeout = this.tcpClient.ReceiveTimeout;
        return this.receiveTimeout;
      }
      set
      {
        this.receiveTimeout = value;
        if (this.tcpClient != null)
          this.tcpClient.ReceiveTimeout = this.receiveTimeout;
      }
    }

    /// <summary>
    /// When the base reports open and a client exists, the client's Connected flag, which reflects
    /// the last socket operation, decides the result.
    /// </summary>
    public override bool IsOpen
    {
      get
      {
        bool flag = base.IsOpen;
        if (flag && this.tcpClient != null)
          return this.tcpClient.Connected;
        return flag;
      }
    }

    public System.Net.IPEndPoint GetRemoteEndPoint()
    {
      if (this.tcpClient != null)
        return (System.Net.IPEndPoint) this.tcpClient.Client.RemoteEndPoint;
      return (System.Net.IPEndPoint) null;
    }

    private string host;
    private int port;
    private int receiveBufferSize;
    private int socketOption;
    private TcpClient tcpClient;
    private Stream stream;
    private bool deferConnect;
    private int receiveTimeout;
  }
}
