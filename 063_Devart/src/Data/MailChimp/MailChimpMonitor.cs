using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using Devart.Common;
using MailChimp = Devart.Data.MailChimp;

namespace Devart.Data.MailChimp
{
  /// <summary>
  /// Provides monitoring of connection, executed statement etc.
  /// </summary>
  /// <event cref="MailChimpMonitor.DBMonitorEvent">Occurs when an event is traced.</event>
  [ToolboxBitmap(typeof(MailChimpMonitor), "Images.MailChimpMonitor.bmp")]
  [Designer("Devart.Common.Design.DbMonitorDesigner, Devart.Data.Design")]
  [ToolboxItem(true)]
  [DesignTimeVisible(true)]
  [bb("DbMonitor_Description")]
  public sealed class MailChimpMonitor : DbMonitor
  {
    /// <summary>
    /// Held weakly so that an active monitor that is no longer referenced elsewhere can still be
    /// collected; when that happens monitoring simply stops.
    /// </summary>
    private static WeakReference singletonInstance;

    internal static MailChimpMonitor SingletonInstance
    {
      get { return (MailChimpMonitor)Utils.GetWeakTarget(singletonInstance); }
      set { Utils.SetWeakTarget(ref singletonInstance, value); }
    }

    /// <summary>
    /// Determines whether monitoring is active or not.
    /// </summary> 
    public override bool IsActive
    {
      // Only one monitor can be active per process: the one currently stored as the singleton.
      get { return SingletonInstance == this; }
      set
      {
        MailChimpMonitor singleton = SingletonInstance;
        // Acts only when the state really changes, so setting the same value twice does not
        // re-register the monitor.
        if ((singleton == this) != value) {
          SetMonitorActive(value);
          // Activating this monitor replaces any other active one in the slot, and deactivating
          // clears the slot.
          SingletonInstance = value ? this : null;
        }
      }
    }

    /// <summary>
    /// Returns product name.
    /// </summary>
    protected override string ProductName
    {
      get { return "obleZa for MailChimp"; }
    }

    /// <summary>
    /// Determines whether DB monitor for MailChimp is available.
    /// </summary>
    protected override bool DbMonitorAppAvailable
    {
      get { return true; }
    }

    /// <summary>
    /// Allows filling in custom fields of a parameter extra info object.
    /// </summary>
    /// <param name="parameter">Returns a IDbDataParameter.</param>
    /// <param name="name">Returns a name of a parameter.</param>
    /// <param name="dbType">Returns a type of a database.</param>
    /// <param name="direction">Returns a direction of a parameter. The direction can be input, output, or input/output.</param>
    /// <param name="value">Returns the parameter value.</param>
    protected override void GetParameterInfo(IDbDataParameter parameter, out string name, out string dbType, out string direction, out string value)
    {
      base.GetParameterInfo(parameter, out name, out dbType, out direction, out value);
      // Overrides the base type text with the parameter's DbType name; the cast assumes every
      // traced parameter derives from SqlShimParameter.
      dbType = ((SqlShimParameter)parameter).DbType.ToString();
    }

    internal static void OnDisconnect(MonitorTracePoint monitorTracePoint, object internalConnection) {
      // These static hooks forward to whichever monitor is active now; when none is, the base
      // receives null.
      DbMonitor.OnDisconnect(SingletonInstance, monitorTracePoint, internalConnection);
    }

    internal static void OnExecute(MonitorTracePoint tracePoint, IDbCommand sender, string sql, int rowsAffected) {
      DbMonitor.OnExecute(SingletonInstance, tracePoint, sender, sql, rowsAffected);
    }

    internal static void OnPrepare(MonitorTracePoint tracePoint, IDbCommand sender, string sql) {
      DbMonitor.OnPrepare(SingletonInstance, tracePoint, sender, sql);
    }

    internal static void OnError(Exception e, SqlShimInternalConnection connection) {
      DbMonitor.OnError(SingletonInstance, e, connection);
    }

    internal static void OnCommit(MonitorTracePoint monitorTracePoint, MailChimpConnection connection) {
      DbMonitor.OnCommit(SingletonInstance, monitorTracePoint, connection);
    }

    internal static void OnRollback(MonitorTracePoint monitorTracePoint, MailChimpConnection connection) {
      DbMonitor.OnRollback(SingletonInstance, monitorTracePoint, connection);
    }
  }
}
