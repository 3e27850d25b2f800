namespace Devart.Common.Devart.Data.SqlShim1294312
{
  /// <summary>
  /// The name 080's commands and BigcommerceDbMonitor give the cloud providers' monitor (PoolTracer.Trace,
  /// ": PoolTracer"): MonitorLogger holds it.
  /// </summary>
  internal abstract class PoolTracer : MonitorLogger
  {
  }
}
