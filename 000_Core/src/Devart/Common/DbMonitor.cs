using System;
using System.Data;
using System.Globalization;
using System.Text;

namespace Devart.Common
{
  /// <summary>
  /// A provider's monitor (SQLiteMonitor derives from it): the provider's name, whether it traces,
  /// and how a command parameter is shown in a trace.
  /// </summary>
  internal abstract partial class DbMonitor : MonitorBase
  {
    protected virtual bool SupportsTrace
    {
      get { return false; }
    }

    protected abstract string ProviderName { get; }

    protected virtual void GetParameterParts(IDbDataParameter parameter, out string parameterName, out string parameterType, out string parameterValue, out string direction, out string len)
    {
      parameterName = parameter.ParameterName;
      parameterType = parameter.DbType.ToString();
      object value = parameter.Value;
      parameterValue = value == null || value == DBNull.Value ? "null" : Convert.ToString(value, CultureInfo.InvariantCulture);
      direction = parameter.Direction.ToString();
      len = parameter.Size.ToString(CultureInfo.InvariantCulture);
    }

    /// <summary>One trace line of this monitor's provider: "provider: event (point) text".</summary>
    private void Write(string kind, MonitorTracePoint point, string text)
    {
      System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0}: {1} ({2}) {3}", ProviderName, kind, point, text));
    }

    /// <summary>A command's text and parameters as a trace shows them.</summary>
    private string Describe(IDbCommand command, string text)
    {
      StringBuilder builder = new StringBuilder(text ?? (command != null ? command.CommandText : string.Empty));
      if (command != null)
      {
        foreach (IDbDataParameter parameter in command.Parameters)
        {
          string name, type, value, direction, len;
          GetParameterParts(parameter, out name, out type, out value, out direction, out len);
          builder.AppendFormat(CultureInfo.InvariantCulture, "; {0} {1} {2} = {3} ({4})", direction, name, type, value, len);
        }
      }
      return builder.ToString();
    }

    /// <summary>
    /// The trace dispatcher of the providers' monitors (SQLiteMonitor's Trace* helpers call it with
    /// the provider's registered monitor): nothing is written while that monitor is missing or off.
    /// </summary>
    protected static class Monitor
    {
      private static string Name(IDbConnection connection)
      {
        System.Data.Common.DbConnection dbConnection = connection as System.Data.Common.DbConnection;
        return dbConnection != null ? dbConnection.DataSource : connection != null ? connection.Database : string.Empty;
      }

      private static bool IsOn(DbMonitor monitor)
      {
        return monitor != null && monitor.GetIsMonitoring() && monitor.SupportsTrace;
      }

      public static void Debug(DbMonitor monitor, MonitorTracePoint point, object sender)
      {
        if (IsOn(monitor))
          monitor.Write("Object", point, Convert.ToString(sender, CultureInfo.InvariantCulture));
      }

      public static void Debug(DbMonitor monitor, MonitorTracePoint point, IDbCommand command, string text)
      {
        if (IsOn(monitor))
          monitor.Write("Execute", point, monitor.Describe(command, text));
      }

      public static void Debug(DbMonitor monitor, MonitorTracePoint point, IDbCommand command, string text, int duration)
      {
        if (IsOn(monitor))
          monitor.Write("Execute", point, duration < 0 ? monitor.Describe(command, text) : monitor.Describe(command, text) + " [" + duration.ToString(CultureInfo.InvariantCulture) + " ms]");
      }

      public static void NotifyError(DbMonitor monitor, Exception exception, object connection)
      {
        if (IsOn(monitor) && exception != null)
          monitor.Write("Error", MonitorTracePoint.AfterEvent, exception.Message);
      }

      public static void TraceBeginTran(DbMonitor monitor, MonitorTracePoint point, IDbConnection connection)
      {
        if (IsOn(monitor))
          monitor.Write("Commit", point, Name(connection));
      }

      public static void TraceEndTran(DbMonitor monitor, MonitorTracePoint point, IDbConnection connection)
      {
        if (IsOn(monitor))
          monitor.Write("Rollback", point, Name(connection));
      }
    }
  }
}
