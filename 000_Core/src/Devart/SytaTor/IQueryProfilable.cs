using System;

namespace Devart.SytaTor
{
  /// <summary>
  /// A document whose queries the query profiler profiles (the SQL document shown in the profiler's view).
  /// </summary>
  public interface IQueryProfilable
  {
    /// <summary>Whether the document's next run is profiled.</summary>
    bool IsProfilingModeActive { get; set; }

    /// <summary>Whether the document can run its query now, giving the profiler a new result.</summary>
    bool IsNextResultAvailable { get; }

    /// <summary>Runs the document's query again (profiled when the profiling mode is on).</summary>
    void NextResult();

    /// <summary>Raised when the profiling mode is switched.</summary>
    event EventHandler ProfilingModeChanged;
  }
}
