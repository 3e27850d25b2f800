using System;
using System.Data.Common;

namespace Devart.Common
{
  /// <summary>
  /// Base of the providers' transactions: the disposed flag and the trace/closed handlers the
  /// connection attaches.
  /// </summary>
  internal abstract class DbTransactionBase : DbTransaction
  {
    protected bool disposed;
    private TraceEventHandler traceHandler;
    private ConnectionEventHandler connectionHandler;
    private TraceLevel lastTraceLevel;

    protected void CheckNotDisposed()
    {
      if (disposed)
        throw new ObjectDisposedException(GetType().Name);
    }

    internal void SetTraceHandler(TraceEventHandler handler)
    {
      traceHandler = handler;
    }

    internal TraceEventHandler GetTraceHandler()
    {
      return traceHandler;
    }

    internal void SetConnectionHandler(ConnectionEventHandler handler)
    {
      connectionHandler = handler;
    }

    internal ConnectionEventHandler GetConnectionHandler()
    {
      return connectionHandler;
    }

    /// <summary>Marks the start of a traced transaction step on the connection.</summary>
    protected void TraceStart(TraceLevel level, DbConnection connection)
    {
      lastTraceLevel = level;
      if (traceHandler != null)
        traceHandler(this, new TraceEventArgs(level, MonitorTracePoint.BeforeEvent, connection));
    }

    protected void TraceEnd(TraceLevel level, DbConnection connection)
    {
      lastTraceLevel = level;
      if (traceHandler != null)
        traceHandler(this, new TraceEventArgs(level, MonitorTracePoint.AfterEvent, connection));
    }
  }
}
