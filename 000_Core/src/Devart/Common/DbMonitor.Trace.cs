using System;
using System.Data;

namespace Devart.Common
{
  /// <summary>
  /// The half of DbMonitor that the PostgreSQL provider's monitor (101 MonitorTrace) reads: whether it is on, how a
  /// parameter is shown, and the trace calls it makes with the monitor registered at the time (nothing is written
  /// while none is registered or it is off).
  /// </summary>
  internal abstract partial class DbMonitor
  {
    public virtual bool IsEnabled()
    {
      return GetIsMonitoring();
    }

    public virtual void SetEnabled(bool value)
    {
      SetIsActive(value);
    }

    protected void SetIsActive(bool value)
    {
      SetIsMonitoring(value);
    }

    protected virtual void GetTraceParameters(IDbDataParameter parameter, out string parameterName, out string parameterType, out string direction, out string size)
    {
      string value;
      GetParameterParts(parameter, out parameterName, out parameterType, out value, out direction, out size);
    }

    protected static void TraceBase(DbMonitor monitor, MonitorTracePoint point, object sender)
    {
      Monitor.Debug(monitor, point, sender);
    }

    protected static void TraceBase(DbMonitor monitor, MonitorTracePoint point, IDbCommand command, string text)
    {
      Monitor.Debug(monitor, point, command, text);
    }

    protected static void TraceBase(DbMonitor monitor, MonitorTracePoint point, IDbCommand command, string text, int skipStackFrames)
    {
      Monitor.Debug(monitor, point, command, text);
    }

    protected static void TraceBase(DbMonitor monitor, Exception exception, object client)
    {
      Monitor.NotifyError(monitor, exception, client);
    }

    protected static void TraceCloseBase(DbMonitor monitor, MonitorTracePoint point, object connection)
    {
      Monitor.Debug(monitor, point, connection);
    }
  }
}
