namespace Devart.SytaTor
{
  internal static partial class SR
  {
    /// <summary>The query profiler's message for a query with no statement to profile.</summary>
    public static string ExecutionPlanWrongStatement
    {
      get { return "ExecutionPlanWrongStatement"; }
    }
  }
}
