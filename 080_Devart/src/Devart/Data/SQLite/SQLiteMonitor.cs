/*
 * Provides the shared trace monitor for the SQLite provider and static helpers that pass commands,
 * values, errors and transaction events to it. The active monitor sits in one static slot held
 * through a WeakReference. Setting IsActive on an instance claims or clears that slot, and the
 * helpers pass whatever instance the slot currently holds.
 */
using System;
using Devart.Data.SQLite;

namespace Devart.Data.SQLite
{
  using Devart.Common;
  using System.ComponentModel;
  using System.Data;

  
  [Designer("Devart.Common.Design.DbMonitorDesigner, Devart.Data.Design")]
  [Description("DbMonitor_Description")]
  internal class SQLiteMonitor : DbMonitor
  {
    /// <summary>
    /// Weak, so the static slot alone does not keep a monitor alive.
    /// </summary>
    private static WeakReference _instance;

    #region Singleton
    internal static SQLiteMonitor Instance
    {
      get { return (SQLiteMonitor)ConnectionHelper.GetInstance(_instance); }
      set { ConnectionHelper.SetInstance(ref _instance, value); }
    }

    public override bool IsActive
    {
      get
      {
        return Instance == this;
      }
      // Monitoring state changes only when the requested value differs from the current one.
      // Activating one monitor replaces any other in the shared slot, and deactivating it empties
      // the slot.
      set
      {
        SQLiteMonitor inst = Instance;
        bool isInst = (inst == this);
        if (isInst != value)
        {
          SetIsMonitoring(value);
          Instance = value ? this : null;
        }
      }
    }

    protected override bool SupportsTrace
    {
      get { return true; }
    }
    #endregion

    protected override string ProviderName
    {
      get { return "obleZa for SQLite"; }
    }

    #region Overrides

    protected override void GetParameterParts(IDbDataParameter parameter
      , out string parameterName, out string parameterType, out string parameterValue
      , out string direction, out string len)
    {
      base.GetParameterParts(parameter, out parameterName, out parameterType, out parameterValue, out direction, out len);
      // Reports the parameter's SQLite type instead of the base's type name; the cast requires
      // parameters to be SQLiteParameter.
      parameterType = ((SQLiteParameter)parameter).GetSQLiteType().ToString();
    }
    #endregion

    #region Tracing

    internal static void TraceValue(MonitorTracePoint point, object sender)
    {
      Monitor.Debug(Instance, point, sender);
    }

    internal static void TraceTimedCommand(MonitorTracePoint point, IDbCommand command, string descr, int duration)
    {
      Monitor.Debug(Instance, point, command, descr, duration);
    }

    internal static void TraceCommand(MonitorTracePoint point, IDbCommand command, string descr)
    {
      Monitor.Debug(Instance, point, command, descr);
    }

    internal static void TraceException(Exception exception, InternalConnection connection)
    {
      Monitor.NotifyError(Instance, exception, connection);
    }

    internal static void TraceConnectionState(MonitorTracePoint point, SQLiteConnection connection)
    {
      // Records a transaction start for the connection.
      Monitor.TraceBeginTran(Instance, point, connection);
    }

    internal static void TraceConnection(MonitorTracePoint point, SQLiteConnection connection)
    {
      // Records a transaction end for the connection.
      Monitor.TraceEndTran(Instance, point, connection);
    }
    #endregion
  }
}
