using System;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using Devart.Common;

namespace Devart.Data.MySql
{
  /// <summary>
  /// The MySQL provider's trace of what it runs: statements, transactions, connection events and
  /// errors, before and after each, written to the trace source "Devart.Data.MySql" (off until
  /// the application's configuration turns it on).
  /// </summary>
  internal static class CollectionFactory
  {
    private static readonly TraceSource source = new TraceSource("Devart.Data.MySql", SourceLevels.Off);

    private static string Name(object sender)
    {
      IDbConnection connection = sender as IDbConnection;
      if (connection != null)
        return connection.Database;
      return sender == null ? string.Empty : sender.GetType().Name;
    }

    private static void Write(TraceEventType type, string kind, MonitorTracePoint point, string text)
    {
      if (source.Switch.ShouldTrace(type))
        source.TraceEvent(type, 0, string.Format(CultureInfo.InvariantCulture, "{0} {1}: {2}", kind, point, text));
    }

    public static void Trace(MonitorTracePoint point, object sender, string text)
    {
      Write(TraceEventType.Information, "Execute", point, text);
    }

    public static void Trace(MonitorTracePoint point, object sender, string text, int recordsAffected)
    {
      Write(TraceEventType.Information, "Execute", point, recordsAffected < 0 ? text : text + " (" + recordsAffected.ToString(CultureInfo.InvariantCulture) + ")");
    }

    public static void Trace(Exception exception, object sender)
    {
      TraceError(exception, sender);
    }

    public static void TraceCommit(MonitorTracePoint point, object connection)
    {
      Write(TraceEventType.Information, "Commit", point, Name(connection));
    }

    public static void TraceRollback(MonitorTracePoint point, object connection)
    {
      Write(TraceEventType.Information, "Rollback", point, Name(connection));
    }

    public static void TraceTransaction(MonitorTracePoint point, object connection)
    {
      Write(TraceEventType.Information, "Transaction", point, Name(connection));
    }

    public static void TraceConnectionEvent(MonitorTracePoint point, object connection)
    {
      Write(TraceEventType.Information, "BeginTransaction", point, Name(connection));
    }

    public static void TraceEvent(MonitorTracePoint point, object sender)
    {
      Write(TraceEventType.Information, "Connection", point, Name(sender));
    }

    public static void TraceError(Exception exception, object sender)
    {
      if (exception != null)
        Write(TraceEventType.Error, "Error", MonitorTracePoint.AfterEvent, exception.Message);
    }

    public static void TraceStack(Exception exception, object sender)
    {
      if (exception != null)
        Write(TraceEventType.Error, "Error", MonitorTracePoint.AfterEvent, exception.ToString());
    }

    public static void LogException(Exception exception, object sender)
    {
      TraceError(exception, sender);
    }
  }
}
