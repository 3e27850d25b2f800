namespace Devart.SytaTor
{
  internal static partial class SR
  {
    /// <summary>The query profiler's message for a query with no statement to profile.</summary>
    public static string ExecutionPlanWrongStatement
    {
      get { return "ExecutionPlanWrongStatement"; }
    }

    /// <summary>The profiler's empty message when the mode is off and a result can be had (keys answer themselves).</summary>
    public static string ProfilingStartMessageFull
    {
      get { return "ProfilingStartMessageFull"; }
    }

    public static string ProfilingStartMessageTurnOnMode
    {
      get { return "ProfilingStartMessageTurnOnMode"; }
    }

    public static string ProfilingStartMessageGetNewResult
    {
      get { return "ProfilingStartMessageGetNewResult"; }
    }
  }
}
