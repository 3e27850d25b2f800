using System;
using Devart.SytaTor;

namespace Devart.Data.SqlServer
{
  /// <summary>
  /// The SQL Server provider's SQL monitor that SqlProviderModule creates for the SQL log: it holds whether it is
  /// active and whether it traces the application's own statements; the client library that the studio runs its SQL
  /// Server statements through offers no hook to trace them, so no trace event is raised.
  /// </summary>
  public class SqlMonitor : IDbMonitor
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
