/*
 * A designer-visible monitor component of which at most one instance is current at a time, kept in
 * a static WeakReference through ConnectionStringHelper. Enabling an instance makes it current and
 * disabling clears it; IsEnabled is simply whether this instance is the current one. The static
 * Trace helpers pass the current instance, cast to MonitorLogger, to MonitorLogger along with each
 * event, so events go to whichever monitor is enabled.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Devart.Common;
using System.ComponentModel;
using System.ComponentModel.Design;
using Devart.Common.Devart.Data.SqlShim1535678;
using Devart.Data.Salesforce;
namespace Devart.Data.Salesforce
{
[DesignTimeVisible(true)]
[ResourceDescription("DbMonitor_Description")]
[Designer("Devart.Common.Design.DbMonitorDesigner, Devart.Data.Design")]
[ToolboxBitmap(typeof (SalesforceMonitor), "Images.SalesforceMonitor.bmp")]
[ToolboxItem(true)]
internal sealed class SalesforceMonitor : global::Devart.Common.Devart.Data.SqlShim1294312.PoolTracer
{
  private static WeakReference instance;

  internal static SalesforceMonitor GetInstance()
  {
    return (SalesforceMonitor) ConnectionStringHelper.GetRefTarget(SalesforceMonitor.instance);
  }

  internal static void SetInstance(SalesforceMonitor monitor)
  {
    ConnectionStringHelper.SetRefTarget(ref SalesforceMonitor.instance, monitor);
  }

  public override bool IsEnabled()
  {
    return SalesforceMonitor.GetInstance() == this;
  }

  public override void SetEnabled(bool value)
  {
    SalesforceMonitor current = SalesforceMonitor.GetInstance();
    // Nothing changes when the request matches the current state. Enabling the current monitor, or
    // disabling one that isn't current, returns at once, so disabling a non-current monitor leaves
    // another monitor's registration in place.
    if ((current == this) == value)
      return;
    this.SetActive(value);
    // Enabling replaces any other current monitor, whose IsEnabled then turns false.
    SalesforceMonitor.SetInstance(value ? this : null);
  }

  protected override string GetDescription()
  {
    return "obleZa for Salesforce";
  }

  protected override bool IsSupported()
  {
    return true;
  }

  protected override void GetParameterInfo(IDbDataParameter parameter, out string parameterName, out string parameterType, out string parameterDirection, out string parameterValue)
  {
    base.GetParameterInfo(parameter, out parameterName, out parameterType, out parameterDirection, out parameterValue);
    // The base fills every output, then the type text is replaced by the parameter's
    // SalesforceDataType. The direct cast throws InvalidCastException for any other parameter
    // class.
    parameterType = ((SalesforceParameter) parameter).SalesforceDataType.ToString();
  }

  internal static void TraceEvent(MonitorTracePoint tracePoint, object value)
  {
    global::Devart.Common.Devart.Data.SqlShim1294312.MonitorLogger.Trace((global::Devart.Common.Devart.Data.SqlShim1294312.MonitorLogger) SalesforceMonitor.GetInstance(), tracePoint, value);
  }

  internal static void TraceCommand(MonitorTracePoint tracePoint, IDbCommand command, string text, int count)
  {
    global::Devart.Common.Devart.Data.SqlShim1294312.MonitorLogger.Trace((global::Devart.Common.Devart.Data.SqlShim1294312.MonitorLogger) SalesforceMonitor.GetInstance(), tracePoint, command, text, count);
  }

  internal static void TraceCommand(MonitorTracePoint tracePoint, IDbCommand command, string text)
  {
    global::Devart.Common.Devart.Data.SqlShim1294312.MonitorLogger.Trace((global::Devart.Common.Devart.Data.SqlShim1294312.MonitorLogger) SalesforceMonitor.GetInstance(), tracePoint, command, text);
  }

  internal static void TraceException(Exception exception, WrappedConnection context)
  {
    global::Devart.Common.Devart.Data.SqlShim1294312.MonitorLogger.Trace((global::Devart.Common.Devart.Data.SqlShim1294312.MonitorLogger) SalesforceMonitor.GetInstance(), exception, context);
  }

  internal static void TraceConnection2(MonitorTracePoint tracePoint, SalesforceConnection2 connection)
  {
    // Unlike TraceConnection, this routes through MonitorLogger.TraceConnection rather than
    // MonitorLogger.Trace.
    global::Devart.Common.Devart.Data.SqlShim1294312.MonitorLogger.TraceConnection((global::Devart.Common.Devart.Data.SqlShim1294312.MonitorLogger) SalesforceMonitor.GetInstance(), tracePoint, (IDbConnection) connection);
  }

  internal static void TraceConnection(MonitorTracePoint tracePoint, SalesforceConnection2 connection)
  {
    global::Devart.Common.Devart.Data.SqlShim1294312.MonitorLogger.Trace((global::Devart.Common.Devart.Data.SqlShim1294312.MonitorLogger) SalesforceMonitor.GetInstance(), tracePoint, (IDbConnection) connection);
  }
}
}
