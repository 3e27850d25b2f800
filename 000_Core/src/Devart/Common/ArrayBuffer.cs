using System;
using System.Collections.Generic;
using System.Threading;

namespace Devart.Common
{
  /// <summary>
  /// The bytes an SSH channel has received and its reader has not read yet, in arrival order. A reader waits on
  /// OnData, which is set when data arrives or the channel's state changes (SetData) and reset once all is read.
  /// </summary>
  internal class ArrayBuffer
  {
    private readonly Queue<byte> data;
    private readonly ManualResetEvent onData = new ManualResetEvent(false);

    public ArrayBuffer(int chunks, int capacity)
    {
      data = new Queue<byte>(Math.Max(capacity, 0));
    }

    public ManualResetEvent OnData
    {
      get { return onData; }
    }

    public int Length
    {
      get { lock (data) return data.Count; }
    }

    public void Write(byte[] buffer, int offset, int count)
    {
      lock (data)
      {
        for (int i = 0; i < count; i++)
          data.Enqueue(buffer[offset + i]);
        onData.Set();
      }
    }

    public int Read(byte[] buffer, int offset, int count)
    {
      lock (data)
      {
        int n = Math.Min(count, data.Count);
        for (int i = 0; i < n; i++)
          buffer[offset + i] = data.Dequeue();
        if (data.Count == 0)
          onData.Reset();
        return n;
      }
    }

    public void SetData()
    {
      onData.Set();
    }
  }
}
