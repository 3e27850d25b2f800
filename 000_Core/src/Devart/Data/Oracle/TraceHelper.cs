using System;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using Devart.Common;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// The Oracle provider's trace of an instance's startup and shutdown and their errors (OracleDatabase),
  /// which no file holds; written as the MySQL provider's trace is (CollectionFactory): before and after
  /// each, to the trace source "Devart.Data.Oracle" (off until the application's configuration turns it on).
  /// </summary>
  internal static class TraceHelper
  {
    private static readonly TraceSource source = new TraceSource("Devart.Data.Oracle", SourceLevels.Off);

    private static void Write(TraceEventType type, string kind, MonitorTracePoint point, object sender)
    {
      System.Data.Common.DbConnection connection = sender as System.Data.Common.DbConnection;
      string name = connection != null ? connection.DataSource : (sender == null ? string.Empty : sender.GetType().Name);
      if (source.Switch.ShouldTrace(type))
        source.TraceEvent(type, 0, string.Format(CultureInfo.InvariantCulture, "{0} {1}: {2}", kind, point, name));
    }

    public static void TraceStartup(MonitorTracePoint point, object connection)
    {
      Write(TraceEventType.Information, "Startup", point, connection);
    }

    public static void TraceShutdown(MonitorTracePoint point, object connection)
    {
      Write(TraceEventType.Information, "Shutdown", point, connection);
    }

    public static void TraceException(Exception exception, object connection)
    {
      if (exception != null && source.Switch.ShouldTrace(TraceEventType.Error))
        source.TraceEvent(TraceEventType.Error, 0, "Error: " + exception.Message);
    }
  }
}
