// Stand-in for the Segment analytics client: Identify and Track queue events for the user; Flush hands the queued
// batch to the sink (by default the trace log, as no service can be reached here) and empties the queue.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;

namespace Segment
{
  /// <summary>One queued analytics call.</summary>
  public class BaseAction
  {
    public BaseAction(string type, string userId, string eventName, IDictionary<string, object> properties)
    {
      Type = type;
      UserId = userId;
      Event = eventName;
      Properties = properties == null ? new Dictionary<string, object>() : new Dictionary<string, object>(properties);
      Timestamp = DateTime.UtcNow;
      MessageId = Guid.NewGuid().ToString();
    }

    public string Type { get; private set; }

    public string UserId { get; private set; }

    public string Event { get; private set; }

    public IDictionary<string, object> Properties { get; private set; }

    public DateTime Timestamp { get; private set; }

    public string MessageId { get; private set; }

    public override string ToString()
    {
      string properties = string.Join(", ", Properties.Select(p => p.Key + "=" + Convert.ToString(p.Value, CultureInfo.InvariantCulture)));
      return string.Format(CultureInfo.InvariantCulture, "{0:o} {1} {2} {3} {{{4}}}", Timestamp, Type, UserId, Event, properties);
    }
  }

  public class Client : IDisposable
  {
    private readonly object sync = new object();
    private readonly List<BaseAction> queue = new List<BaseAction>();
    private readonly Action<string, IList<BaseAction>> sink;
    private bool disposed;

    public Client(string writeKey)
      : this(writeKey, null)
    {
    }

    /// <summary>A client whose flushed batches go to the sink (write key, batch).</summary>
    public Client(string writeKey, Action<string, IList<BaseAction>> sink)
    {
      if (string.IsNullOrEmpty(writeKey))
        throw new ArgumentException("A write key is required.", "writeKey");
      WriteKey = writeKey;
      this.sink = sink ?? TraceSink;
    }

    public string WriteKey { get; private set; }

    public int Submitted { get; private set; }

    public int Succeeded { get; private set; }

    public int QueueCount
    {
      get
      {
        lock (sync)
          return queue.Count;
      }
    }

    public void Identify(string userId, IDictionary<string, object> traits)
    {
      Enqueue(new BaseAction("identify", userId, null, traits));
    }

    public void Track(string userId, string eventName)
    {
      Track(userId, eventName, null);
    }

    public void Track(string userId, string eventName, IDictionary<string, object> properties)
    {
      if (string.IsNullOrEmpty(eventName))
        throw new ArgumentException("An event name is required.", "eventName");
      Enqueue(new BaseAction("track", userId, eventName, properties));
    }

    public void Flush()
    {
      List<BaseAction> batch;
      lock (sync)
      {
        batch = new List<BaseAction>(queue);
        queue.Clear();
      }
      if (batch.Count == 0)
        return;
      sink(WriteKey, batch);
      Succeeded += batch.Count;
    }

    public void Dispose()
    {
      if (disposed)
        return;
      Flush();
      disposed = true;
    }

    private void Enqueue(BaseAction action)
    {
      if (disposed)
        throw new ObjectDisposedException(GetType().Name);
      lock (sync)
        queue.Add(action);
      Submitted++;
    }

    private static void TraceSink(string writeKey, IList<BaseAction> batch)
    {
      foreach (BaseAction action in batch)
        Trace.WriteLine(action.ToString(), "Segment");
    }
  }
}
