namespace Devart.SytaTor.MySql
{
  /// <summary>
  /// The MySQL profiler's captions (its profile grid's columns and bands, its option page's check box). The string
  /// table was not shipped: each key answers its own name.
  /// </summary>
  internal static class MySqlRes
  {
    internal static string MySqlProfilerResultControl_gcState_Caption { get { return "MySqlProfilerResultControl_gcState_Caption"; } }
    internal static string MySqlProfilerResultControl_gcDuration_Caption { get { return "MySqlProfilerResultControl_gcDuration_Caption"; } }
    internal static string MySqlProfilerResultControl_gcPercentage_Caption { get { return "MySqlProfilerResultControl_gcPercentage_Caption"; } }
    internal static string MySqlProfilerResultControl_bandState_Caption { get { return "MySqlProfilerResultControl_bandState_Caption"; } }
    internal static string MySqlProfilerResultControl_bandDuration_Caption { get { return "MySqlProfilerResultControl_bandDuration_Caption"; } }
    internal static string MySqlProfilerResultControl_bandPercentage_Caption { get { return "MySqlProfilerResultControl_bandPercentage_Caption"; } }
    internal static string MySqlProfilerOptionsControl_chkNoQueryCache_Text { get { return "MySqlProfilerOptionsControl_chkNoQueryCache_Text"; } }
  }
}
