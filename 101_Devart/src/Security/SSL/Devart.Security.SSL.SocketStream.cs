/*
 * Exposes a SocketWrapper as a non-seekable Stream. Read and Write pass straight to the wrapper
 * with SocketFlags.None, and Flush does nothing. The constructor rejects the wrapper unless m(),
 * n() and p() == SocketType.Stream all hold, and access sets CanRead and CanWrite. Asynchronous
 * writes keep their progress in asyncState: OnWriteCompleted resends the remainder until the whole
 * buffer is out, CompleteWrite signals the outcome, and EndWrite checks and clears the state and
 * rethrows any stored error.
 */
using System;
using System.IO;
using System.Net.Sockets;
using Devart.Common;

namespace Devart.Security.SSL
{
  internal class SocketStream : Stream
  {
    private ai asyncState = null;
    /// <summary>
    /// Close shuts down and closes the socket only when this is true. SslSession creates its
    /// streams with false, so closing them leaves the socket to SslSession.Disconnect.
    /// </summary>
    private bool ownsSocket;
    private bool canRead;
    private bool canWrite;
    private SocketWrapper socket;

    public SocketStream(SocketWrapper socket)
      : this(socket, FileAccess.ReadWrite, false)
    {
    }

    public SocketStream(SocketWrapper socket, bool ownsSocket)
      : this(socket, FileAccess.ReadWrite, ownsSocket)
    {
    }

    public SocketStream(SocketWrapper socket, FileAccess access)
      : this(socket, access, false)
    {
    }

    public SocketStream(SocketWrapper socket, FileAccess access, bool ownsSocket)
    {
      if (socket == null)
        throw new ArgumentNullException("socket");
      if (!socket.m())
        throw new IOException("Socket is in non-blocking mode.");
      if (!socket.n())
        throw new ArgumentException("Socket is not connected.");
      if (socket.p() != SocketType.Stream)
        throw new ArgumentException("Not socket is not a stream.");
      this.canRead = access == FileAccess.Read || access == FileAccess.ReadWrite;
      this.canWrite = access == FileAccess.Write || access == FileAccess.ReadWrite;
      this.ownsSocket = ownsSocket;
      this.socket = socket;
    }

    public override bool CanRead
    {
      get
      {
        return this.canRead;
      }
    }

    public override bool CanWrite
    {
      get
      {
        return this.canWrite;
      }
    }

    public override bool CanSeek
    {
      get
      {
        return false;
      }
    }

    public override void Flush()
    {
    }

    public override long Length
    {
      get
      {
        throw new NotSupportedException();
      }
    }

    public override long Position
    {
      get
      {
        throw new NotSupportedException();
      }
      set
      {
        throw new NotSupportedException();
      }
    }

    public override long Seek(long offset, SeekOrigin origin)
    {
      throw new NotSupportedException();
    }

    public override void SetLength(long value)
    {
      throw new NotSupportedException();
    }

    protected SocketWrapper GetSocket()
    {
      return this.socket;
    }

    public override int Read(byte[] buffer, int offset, int size)
    {
      return this.GetSocket().mi(buffer, offset, size, SocketFlags.None);
    }

    public override void Write(byte[] buffer, int offset, int size)
    {
      this.GetSocket().me(buffer, offset, size, SocketFlags.None);
    }

    public void SetOptions(SslOptions options)
    {
      this.GetSocket().a(options);
    }

    /// <summary>
    /// Shutdown errors are swallowed, and mm() sits in finally, so it runs even when ml throws.
    /// </summary>
    public override void Close()
    {
      if (!this.ownsSocket)
        return;
      try
      {
        this.GetSocket().ml(SocketShutdown.Both);
      }
      catch
      {
      }
      finally
      {
        this.GetSocket().mm();
      }
    }

    public override int EndRead(IAsyncResult asyncResult)
    {
      if (asyncResult == null)
        throw new ArgumentNullException();
      return this.GetSocket().mk(asyncResult);
    }

    /// <summary>
    /// result.AsyncState holds the bytes sent before this send began. For a 100-byte buffer whose
    /// first send returns 60 with state 0, the total is 60, so the last 40 bytes are sent from
    /// offset 60 with state 60. When that send returns 40, the total is 100 and CompleteWrite runs.
    /// Any exception ends the write through CompleteWrite with that error.
    /// </summary>
    private void OnWriteCompleted(IAsyncResult result)
    {
      try
      {
        int written = this.GetSocket().mg(result);
        written += (int) result.AsyncState;
        if (written == this.GetAsyncState().a.Length)
          this.CompleteWrite((Exception) null);
        else
          this.GetSocket().mf(this.GetAsyncState().a, written, this.GetAsyncState().a.Length - written, SocketFlags.None, new AsyncCallback(this.OnWriteCompleted), (object) written);
      }
      catch (Exception ex)
      {
        this.CompleteWrite(ex);
      }
    }

    /// <summary>
    /// Does nothing when asyncState.f is null; otherwise passes the error, which may be null, to
    /// f.b and then calls f.b().
    /// </summary>
    private void CompleteWrite(Exception error)
    {
      if (this.GetAsyncState().f == null)
        return;
      this.GetAsyncState().f.b(error);
      this.GetAsyncState().f.b();
    }

    /// <summary>
    /// Only the result held in asyncState is accepted. The state is cleared before the error check,
    /// so a failed write still clears it, and socket.a() runs before the stored exception is
    /// rethrown.
    /// </summary>
    public override void EndWrite(IAsyncResult asyncResult)
    {
      if (asyncResult == null)
        throw new ArgumentNullException();
      if ((object) asyncResult != (object) this.GetAsyncState().f)
        throw new ArgumentException("Unexpected write result.");
      this.SetAsyncState((ai) null);
      AsyncWriteResult result = (AsyncWriteResult) asyncResult;
      if (result.c() != null)
      {
        this.socket.a();
        throw result.c();
      }
    }

    internal ai GetAsyncState()
    {
      return this.asyncState;
    }

    internal void SetAsyncState(ai value)
    {
      this.asyncState = value;
    }
  }
}
