/*
 * Owns the SocketWrapper for one TLS connection and hands out a SocketStream over it on demand.
 * GetStream creates the stream lazily. It drops the stream once the session is closing or the
 * wrapper's n() is false, so callers get null instead of a stale stream. Shutdown tears the
 * connection down once; the closing flag makes later calls return at once and keeps GetStream
 * returning null.
 */
using System.Net.Sockets;
using Devart.Cryptography;

namespace Devart.Security.SSL
{
  internal class SslSession
  {
    private bool initialized;
    private bool closing;
    private SocketWrapper socket;
    private SocketStream stream;

    public SslSession(Devart.Common.SslClientStream connection)
    {
      this.socket = new SocketWrapper(connection);
    }

    /// <summary>
    /// Wraps an existing wrapper and marks the session initialized; the public constructor leaves
    /// initialized false.
    /// </summary>
    internal SslSession(SocketWrapper socket)
    {
      this.socket = socket;
      this.initialized = true;
    }

    public virtual SocketStream GetStream()
    {
      if (this.GetCurrentStream() == null)
      {
        if (!this.IsClosing() && this.GetSocket().n())
          this.SetStream(new SocketStream(this.GetSocket(), false));
      }
      else
      {
        if (this.IsClosing())
          this.SetStream((SocketStream) null);
        if (!this.GetSocket().n())
          this.SetStream((SocketStream) null);
      }
      return this.GetCurrentStream();
    }

    public void Shutdown()
    {
      this.Disconnect();
    }

    /// <summary>
    /// The stream is created with ownsSocket false, so its Close leaves the socket alone. The
    /// socket is shut down here only while n() is true, with errors ignored, and mm() is called in
    /// every case.
    /// </summary>
    protected virtual void Disconnect()
    {
      if (this.IsClosing())
        return;
      this.SetClosing(true);
      this.SetInitialized(false);
      if (this.GetCurrentStream() != null)
      {
        this.GetCurrentStream().Close();
        this.SetStream((SocketStream) null);
      }
      if (this.GetSocket().n())
      {
        try
        {
          this.GetSocket().ml(SocketShutdown.Both);
        }
        catch
        {
        }
      }
      this.GetSocket().mm();
    }

    protected SocketWrapper GetSocket()
    {
      return this.socket;
    }

    protected void SetSocket(SocketWrapper value)
    {
      this.socket = value;
    }

    protected bool IsInitialized()
    {
      return this.initialized;
    }

    protected void SetInitialized(bool value)
    {
      this.initialized = value;
    }

    protected bool IsClosing()
    {
      return this.closing;
    }

    protected void SetClosing(bool value)
    {
      this.closing = value;
    }

    protected SocketStream GetCurrentStream()
    {
      return this.stream;
    }

    protected void SetStream(SocketStream value)
    {
      this.stream = value;
    }
  }
}
