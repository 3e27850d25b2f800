using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Devart.SytaTor
{
  /// <summary>
  /// A provider's query profiler (registered in the provider's container): profiles a query on the connection
  /// (its plan only, or its run with the session statistics) and reads a saved plan.
  /// </summary>
  public interface IQueryProfiler
  {
    event EventHandler<object> ErrorOccurred;

    event EventHandler<object> WarningOccurred;

    IDataConnectionSupport ConnectionSupport { get; set; }

    IDbConnectionSource ConnectionSource { get; set; }

    string CurrentDatabase { get; set; }

    string PreparationScript { get; set; }

    bool IsRunning { get; }

    Task<IQueryProfilerElement> Profile(string query, bool planOnly);

    void Cancel();

    IEnumerable<IQueryProfilerElement> ReadPlan(string fileName);
  }
}
