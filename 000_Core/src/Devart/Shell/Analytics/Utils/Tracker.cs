using System;
using System.Diagnostics;

namespace Devart.Shell.Analytics.Utils
{
  /// <summary>
  /// Adds up the time something is in use over several runs: Start begins a run (and counts it),
  /// Stop ends it and answers the total time of all runs so far. Stop on a stopped tracker only
  /// answers the total.
  /// </summary>
  public sealed class Tracker
  {
    private readonly Stopwatch stopwatch = new Stopwatch();
    private int startedTimes;

    /// <summary>How many times the tracker has been started.</summary>
    public int StartedTimes
    {
      get { return startedTimes; }
    }

    public bool IsRunning
    {
      get { return stopwatch.IsRunning; }
    }

    /// <summary>The total time of all runs, the current one included.</summary>
    public TimeSpan Elapsed
    {
      get { return stopwatch.Elapsed; }
    }

    /// <summary>Begins a run; a tracker that is running goes on and counts a new start.</summary>
    public void Start()
    {
      startedTimes++;
      stopwatch.Start();
    }

    public TimeSpan Stop()
    {
      stopwatch.Stop();
      return stopwatch.Elapsed;
    }
  }
}
