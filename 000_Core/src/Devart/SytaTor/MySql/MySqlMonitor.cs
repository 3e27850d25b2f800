namespace Devart.SytaTor.MySql
{
  /// <summary>
  /// The MySQL provider's SQL monitor that MySqlProviderModule creates for the SQL log: it holds whether it is
  /// active and whether it traces the application's own statements; 095's connection offers no hook to trace
  /// its statements, so no trace event is raised.
  /// </summary>
  internal class MySqlMonitor : IDbMonitor
  {
    public bool UseApp { get; set; }

    public bool IsActive { get; set; }

    public event MonitorEventHandler TraceEvent
    {
      add { }
      remove { }
    }

    public void Dispose()
    {
      IsActive = false;
    }
  }
}
