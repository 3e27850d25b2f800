using System;

namespace Devart.SytaTor
{
  public class MonitorEventArgs : EventArgs
  {
    public MonitorEventType EventType { get; set; }

    public MonitorTracePoint TracePoint { get; set; }

    public string Description { get; set; }

    /// <summary>Seconds the traced event took (set on End).</summary>
    public double Duration { get; set; }
  }
}
