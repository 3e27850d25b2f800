using System;

namespace Devart.SytaTor
{
  /// <summary>A provider's SQL monitor: DatabaseProviderModule logs its TraceEvent to "SqlLog".</summary>
  public interface IDbMonitor : IDisposable
  {
    bool UseApp { get; set; }

    bool IsActive { get; set; }

    event MonitorEventHandler TraceEvent;
  }
}
