using System;
using System.Data;

namespace Devart.Common
{
  /// <summary>
  /// Arguments of a trace event (TraceEventHandler): the level of the traced step, whether it is
  /// the step's start or end, and the connection it ran on. DbTransactionBase raises it for its
  /// commit/rollback steps; the connection forwards it to its Trace handlers.
  /// </summary>
  internal class TraceEventArgs : EventArgs
  {
    private readonly TraceLevel level;
    private readonly MonitorTracePoint point;
    private readonly IDbConnection connection;

    public TraceEventArgs(TraceLevel level, MonitorTracePoint point, IDbConnection connection)
    {
      this.level = level;
      this.point = point;
      this.connection = connection;
    }

    public TraceLevel Level
    {
      get { return level; }
    }

    public MonitorTracePoint Point
    {
      get { return point; }
    }

    public IDbConnection Connection
    {
      get { return connection; }
    }
  }
}
