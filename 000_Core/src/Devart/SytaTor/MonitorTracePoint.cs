namespace Devart.SytaTor
{
  /// <summary>Start and End of a monitored event (Devart.Common's has BeforeEvent/AfterEvent only).</summary>
  public enum MonitorTracePoint
  {
    Start,
    End
  }
}
