using System;
using System.Data;

namespace Devart.Common.Devart.Data.SqlShim1294312
{
  /// <summary>
  /// A cloud provider's monitor (080 BigcommerceDbMonitor, through PoolTracer): a DbMonitor under the names the
  /// cloud side calls (GetDescription for the provider's name, SetActive, GetParameterInfo) and the static Trace
  /// calls its connections and commands make with the monitor registered at the time (nothing is written while
  /// none is registered or it is off).
  /// </summary>
  internal abstract class MonitorLogger : DbMonitor
  {
    protected abstract string GetDescription();

    protected virtual bool IsSupported()
    {
      return false;
    }

    protected override bool SupportsTrace
    {
      get { return IsSupported(); }
    }

    protected override string ProviderName
    {
      get { return GetDescription(); }
    }

    protected void SetActive(bool value)
    {
      SetIsActive(value);
    }

    protected virtual void GetParameterInfo(IDbDataParameter parameter, out string valueClassName, out string valueTypeName, out string valueScaleSizePrecision, out string strValue)
    {
      string direction;
      GetParameterParts(parameter, out valueClassName, out valueTypeName, out strValue, out direction, out valueScaleSizePrecision);
    }

    protected override void GetParameterParts(IDbDataParameter parameter, out string parameterName, out string parameterType, out string parameterValue, out string direction, out string len)
    {
      base.GetParameterParts(parameter, out parameterName, out parameterType, out parameterValue, out direction, out len);
    }

    internal static void Trace(MonitorLogger monitor, MonitorTracePoint point, object sender)
    {
      TraceBase(monitor, point, sender);
    }

    internal static void Trace(MonitorLogger monitor, MonitorTracePoint point, IDbCommand command, string text)
    {
      TraceBase(monitor, point, command, text);
    }

    internal static void Trace(MonitorLogger monitor, MonitorTracePoint point, IDbCommand command, string text, int skipStackFrames)
    {
      TraceBase(monitor, point, command, text, skipStackFrames);
    }

    internal static void Trace(MonitorLogger monitor, Exception exception, object client)
    {
      TraceBase(monitor, exception, client);
    }

    internal static void TraceConnection(MonitorLogger monitor, MonitorTracePoint point, IDbConnection connection)
    {
      TraceCloseBase(monitor, point, connection);
    }
  }
}
