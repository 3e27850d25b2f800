/*
 * Exposes an SSH channel as a blocking byte stream. Incoming bytes reach the nested
 * ChannelCallbacks through EnqueueData and are stored in its ArrayBuffer, and Read waits on that
 * buffer's OnData event before taking bytes out of it. Write sends bytes straight to the channel
 * unless end of stream has been received. The channel's EventHandler must be a ChannelCallbacks,
 * because every member that reads state casts it to that type. Close shuts the channel and hands
 * the session back to ConnectionPool.
 */
using System;
using System.Threading;
using Devart.Security.Ssh;
using System.Net.Sockets;

namespace Devart.Common
{
  internal class SshChannelStream
  {
    private SshSession FConnection;
    private SshChannel FChannel;
    private Int32 FReadTimeout;

    public SshChannelStream(SshSession connection, SshChannel channel)
    {
      FConnection = connection;
      FChannel = channel;
    }

    /// <summary>
    /// Closes the channel before releasing the session, so the session is not returned to the pool
    /// while this channel is still open on it.
    /// </summary>
    public void Close()
    {
      FChannel.Close();
      ConnectionPool.Release(FConnection);
    }

    public Int32 Read(Byte[] buffer, Int32 offset, Int32 count)
    {
      ChannelCallbacks handler = (ChannelCallbacks)FChannel.EventHandler;

      // FIsReady starts as true, so a Read before any data arrives returns 0 at once instead of
      // blocking.
      if (handler.IsReady && handler.Buffer.Length == 0)
        return 0;

      ManualResetEvent OnData = handler.Buffer.OnData;
      // When OnData is null, the wait is skipped and bytes are taken straight from the buffer.
      if (OnData != null)
      {
        bool rrr = false;
        // A positive timeout bounds the wait, so with ReadTimeout 5000 a silent channel throws
        // TimeoutException after 5 seconds. Zero or a negative value waits with -1 ms, which means
        // no limit.
        if (FReadTimeout > 0)
        {
          rrr = OnData.WaitOne(new TimeSpan(0, 0, 0, 0, FReadTimeout), false);
          if (!rrr)
            throw new TimeoutException("Timeout expired");
        }
        else
          rrr = OnData.WaitOne(new TimeSpan(0, 0, 0, 0, -1), false);
 
        // Ready becoming true while waiting also signals the event, so a read woken that way
        // returns 0 when nothing is buffered.
        if (!rrr || (handler.IsReady && handler.Buffer.Length == 0))
          return 0;
      }

      return handler.Buffer.Read(buffer, offset, count);
    }

    public void Write(Byte[] buffer, Int32 offset, Int32 count)
    {
      // Writes are silently dropped when IsOpen is false, which is when end of stream has been
      // received.
      if (!IsOpen)
        return;

      // Bytes go to the channel at once; nothing is buffered on the sending side.
      FChannel.Send(buffer, offset, count);
    }
    
    public Boolean IsOpen
    {
      // Returns the inverse of the end-of-stream flag.
      get { return !((ChannelCallbacks)FChannel.EventHandler).IsEofReceived; }
    }

    /// <summary>
    /// Returns whether data is available
    /// </summary>
    public Boolean HasPendingData
    {
      get { return ((ChannelCallbacks)FChannel.EventHandler).Buffer.Length != 0; }
    }

    /// <summary>
    /// Gets or sets the amount of time in milliseconds that a Read call blocks waiting for data.
    /// </summary>
    public Int32 ReadTimeout
    {
      get { return FReadTimeout; }
      // Not validated: any value of zero or below means Read waits without a limit.
      set { FReadTimeout = value; }
    }

    /// <summary>
    /// Listener that the channel calls with events and data. OnData is empty, so incoming bytes
    /// only reach the buffer through EnqueueData. EOF and ready state are reset by OnOpened,
    /// OnStarted, OnResumed and OnFailure.
    /// </summary>
    internal class ChannelCallbacks : SshChannelBase, ISshChannelListener
    {
      private Boolean FIsEofReceived;
      private Boolean FIsReady;
      private ArrayBuffer FBuffer;

      /// <summary>
      /// Static and mutable, so a change only affects buffers created afterwards.
      /// </summary>
      internal static Int32 DefaultBufferSize = 65536;

      public ChannelCallbacks()
      {
        FBuffer = new ArrayBuffer(10, DefaultBufferSize);

        FIsEofReceived = false;
        FIsReady = true;
      }

      #region Channel events

      public SshChannelOpenResult OpenChannel(String remoteHost, Int32 remotePort, String localHost, Int32 localPort)
      {
        // Returns the default value without opening anything.
        return default(SshChannelOpenResult);
      }

      public void Init(ISshChannelListener listener, SshChannel channel)
      {
      }

      public void OnSessionRequest(String host, String address, String[] cancelledForwardings, String[] cancelledRemoteForwardings)
      {
      }

      public void OnOpened()
      {
        FIsEofReceived = false;
        SetIsReady(true);
      }

      public void OnRequestReply(Boolean success, Byte[] data)
      {
      }

      public void OnFailure(Exception exception, String message)
      {
        FIsEofReceived = false;
        SetIsReady(true);
      }

      public void OnData(Byte[] data)
      {
      }

      public void OnExtendedData(Byte type, Byte[] data)
      {
      }

      public void OnStarted()
      {
        FIsEofReceived = false;
        SetIsReady(true);
      }

      public void OnResumed()
      {
        FIsEofReceived = false;
        SetIsReady(true);
      }

      public void OnAbort(Exception exception, String message)
      {
      }

      public void OnEndOfStream()
      {
        FIsEofReceived = true;
        // Sets the field directly rather than through SetIsReady, so the buffer's SetData is not
        // called here.
        FIsReady = false;
      }

      public void EnqueueData(Byte[] data, Int32 offset, Int32 count)
      {
        FBuffer.Write(data, offset, count);
      }

      public void OnWindowChange(Int32 size, Byte[] data)
      {
      }

      public void OnChannelMessage(Byte eventNumber, Byte[] data, Int32 systemDataStart, Int32 systemDataLength)
      {
      }

      #endregion

      #region Private properties

      public Boolean IsEofReceived
      {
        get { return FIsEofReceived; }
      }

      public Boolean IsReady
      {
        get { return FIsReady; }
      }

      private void SetIsReady(Boolean value)
      {
        // Acts only when the flag actually changes, and calls SetData only on a change from false
        // to true. Since the flag starts as true, the open and resume handlers do nothing until
        // OnEndOfStream has cleared it.
        if (value != FIsReady)
        {
          FIsReady = value;
          if (FIsReady)
            FBuffer.SetData();
        }
      }

      public ArrayBuffer Buffer
      {
        get { return FBuffer; }
      }

      #endregion
    }
  }
}
