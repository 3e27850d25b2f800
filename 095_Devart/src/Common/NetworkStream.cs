/*
 * Adapts a MySqlStreamBase to System.IO.Stream and provides the base for tunnel streams.
 * TransportStream passes reads and writes straight through and rejects seeking and length queries.
 * In TunnelStreamBase, StartIo runs the subclass's RunIo, on a watched worker thread when a read
 * timeout is set, and then allocates the read buffer. ReadData serves small requests through that
 * buffer and reads larger ones directly. It retries empty reads before giving up. The worker
 * thread hands failures back to the caller through a shared field.
 */
using System;
using System.IO;
using System.Threading;

namespace Devart.Common
{
  internal class ChannelClosedException : NetworkException
  {
    public ChannelClosedException()
      : base("Transport channel is closed.", (string)null)
    {
    }
  }

  internal class TransportStream : Stream
  {
    private MySqlStreamBase stream;

    public TransportStream(MySqlStreamBase vio)
    {
      this.stream = vio;
    }

    public override int Read(byte[] buffer, int offset, int count)
    {
      return stream.Read(buffer, offset, count);
    }

    public override void Write(byte[] buffer, int offset, int count)
    {
      stream.Write(buffer, offset, count);
    }

    public override bool CanRead
    {
      get
      {
        return true;
      }
    }

    public override bool CanSeek
    {
      get
      {
        return false;
      }
    }

    public override bool CanWrite
    {
      get
      {
        return true;
      }
    }

    public override void Flush()
    {
    }

    public override long Length
    {
      get
      {
        throw new NotSupportedException("Length");
      }
    }

    public override long Position
    {
      get
      {
        throw new NotSupportedException("Position");
      }
      set
      {
        throw new NotSupportedException("Position");
      }
    }

    public override long Seek(long offset, SeekOrigin origin)
    {
      throw new NotSupportedException("Seek");
    }

    public override void SetLength(long value)
    {
      throw new NotSupportedException("SetLength");
    }
  }

  /// <summary>
  /// Represents an abstraction of NetworkStream.
  /// </summary>
  internal abstract class TunnelStreamBase : MySqlStreamBase
  {
    /// <summary>
    /// A value of zero or less makes StartIo run RunIo on the calling thread with no time limit.
    /// </summary>
    private int readTimeout;
    private bool buffered = true;

    private byte[] readBuffer;
    /// <summary>
    /// The bytes not yet consumed in readBuffer lie between bufferPosition and bufferLength. Both
    /// are reset to 0 once drained.
    /// </summary>
    private int bufferPosition;
    private int bufferLength;
    /// <summary>
    /// A remainder below SmallReadLimit refills readBuffer. Larger remainders go straight into the
    /// caller's array, at most MaxChunkSize bytes per ReadRaw call.
    /// </summary>
    private const int MaxChunkSize = 131072;
    private const int SmallReadLimit = 2048;
    private const int ReadBufferSize = 16384;

    /// <summary>
    /// Set on the worker thread by RunIoSafe and rethrown on the caller's thread by
    /// RunIoWithTimeout.
    /// </summary>
    private Exception ioException;
    /// <summary>
    /// Cleared before each timed RunIo. Its value becomes the detail of the ServerTimeoutException.
    /// </summary>
    protected string serverDetail;

    protected abstract void RunIo();

    /// <summary>
    /// Reads bytes from Stream to ByteBuffer.
    /// </summary>
    /// <param name="buffer">The byte array that contains text of packet.</param>
    /// <param name="offset">Indicates position where write to buffer.</param>
    /// <param name="count">Indicates how many bytes must be readed.</param>
    /// <returns>Number of bytes readed.</returns>
    protected abstract int ReadRaw(byte[] buffer, int offset, int count);

    protected sealed override void StartIo()
    {
      if (GetReadTimeout() > 0)
        this.RunIoWithTimeout(GetReadTimeout());
      else
        RunIo();

      // Buffered ReadData uses readBuffer, so StartIo must run before the first buffered read.
      readBuffer = new byte[TunnelStreamBase.ReadBufferSize];
    }

    protected sealed override int ReadData(byte[] buffer, int offset, int count)
    {
      if (!IsBuffered())
      {
        // Unbuffered mode returns one ReadRaw result as is, which can be fewer than count bytes.
        return ReadRaw(buffer, offset, count);
      }

      int Length = count;

      int total = 0;
      int readBytes;

      // Step one serves any bytes still left in readBuffer.
      if (bufferPosition < bufferLength)
      {
        readBytes = Math.Min(bufferLength - bufferPosition, count);
        Buffer.BlockCopy(readBuffer, bufferPosition, buffer, offset, readBytes);

        bufferPosition += readBytes;
        count -= readBytes;
        offset += readBytes;

        if (bufferPosition == bufferLength)
          bufferPosition = bufferLength = 0;

        total += readBytes;
      }

      // Step two covers a small remainder. For count 100 with an empty buffer, one ReadRaw fills
      // up to 16384 bytes, say 500. It copies 100 and keeps 400 for later calls.
      if (count > 0 && count < SmallReadLimit)
      {
        readBytes = 0;
        readBytes = ReadRaw(readBuffer, 0, TunnelStreamBase.ReadBufferSize);

        if (readBytes > 0)
        {
          bufferLength = readBytes;
          readBytes = Math.Min(bufferLength, count);

          Buffer.BlockCopy(readBuffer, 0, buffer, offset, readBytes);
          bufferPosition = readBytes;

          count -= readBytes;
          offset += readBytes;

          if (bufferPosition == bufferLength)
            bufferPosition = bufferLength = 0;

          total += readBytes;
        }
      }

      // Step three reads the rest directly. Only zero-byte reads use up the 10 retries, with a 10
      // ms sleep between them.
      int retries = 10;

      {
        int delay = 10;
        while (count > 0 && retries > 0)
        {
          readBytes = 0;
          readBytes = ReadRaw(buffer, offset, Math.Min(MaxChunkSize, count));

          total += readBytes;
          offset += readBytes;
          count -= readBytes;

          if (readBytes == 0)
            retries--;
      
          if (retries > 0 && count > 0 && readBytes == 0)
          {
            Thread.Sleep(delay);
          }
        }
      
        // A short total throws ReadTimeoutException instead of returning a partial count.
        if (total != Length)
          throw new ReadTimeoutException();

        return total;
      }
    }

    private void RunIoSafe()
    {
      try
      {
        this.RunIo();
      }
      catch (Exception nativeException)
      {
        // Caught here so the caller's thread can rethrow it rather than lose it.
        this.ioException = nativeException;
      }
    }

    private void RunIoWithTimeout(int timeout)
    {
      int requestTimeout = timeout;
      bool waitForever = timeout == -1;
      this.ioException = null;
      this.serverDetail = string.Empty;

      Thread thread = new Thread(new ThreadStart(this.RunIoSafe));
      thread.Name = "Devart_Vio";
      thread.Start();

      // The poll interval starts at 5 ms and grows by 5 ms per pass, up to 100 ms.
      int step = 5;

      if (waitForever)
        timeout = step + 1;

      int tickCount = Environment.TickCount;

      // For timeout 30, the first pass sleeps 5 ms and the second 10 ms. That leaves 15, which
      // stops the loop, and the final wait sleeps the rest.
      while ((timeout > step) && ((step > 0) && ((requestTimeout - (Environment.TickCount - tickCount)) > step)))
      {
        Thread.Sleep(new TimeSpan(step * TimeSpan.TicksPerMillisecond));

        timeout -= step;

        if (waitForever)
        {
          timeout = step + 1;
        }
        else if (step < 100)
        {
          step += 5;
        }

        // Setting timeout to 0 when the worker finishes early skips the final sleep.
        if (!thread.IsAlive)
        {
          timeout = 0;
          break;
        }
      }

      int remaining = requestTimeout - (Environment.TickCount - tickCount);
      int wait = Math.Min(timeout, remaining);

      if (wait > 0)
      {
        Thread.Sleep(new TimeSpan(wait * TimeSpan.TicksPerMillisecond));
      }

      if (!thread.IsAlive)
      {
        if (this.ioException != null)
          throw this.ioException;
      }
      else
      {
        // A worker still running after the wait is aborted and the connection is disconnected,
        // then the timeout is reported.
        thread.Abort();

        this.Disconnect();

        throw new ServerTimeoutException("Server did not respond within the specified timeout interval", serverDetail);
      }
    }

    /// <summary>
    /// Gets the read timeout for reading operations. 
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public override int GetReadTimeout()
    {
      return readTimeout;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override void SetReadTimeout(int value)
    {
      readTimeout = value;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public bool IsBuffered()
    {
      return this.buffered;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void SetBuffered(bool value)
    {
      this.buffered = value;
    }
  }
}
