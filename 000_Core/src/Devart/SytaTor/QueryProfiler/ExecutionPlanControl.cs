namespace Devart.SytaTor.QueryProfiler
{
  /// <summary>
  /// The query profiler's plan table view, as 005's SqlProfilerControl makes it with itself: 002's execution
  /// plan tree, showing the query profiler's elements (IQueryProfilerElement).
  /// </summary>
  public class ExecutionPlanControl : Devart.SytaTor.ExecutionPlanControl, IProfilerElementView
  {
    public ExecutionPlanControl(SqlProfilerControl profilerControl) : base(null)
    {
    }

    public void ShowInfo(ProfilerHistoryElement profilerResult, IQueryProfilerElement element, string headerText)
    {
      ShowInfo(ProfilerHistoryConverter.ToSerialized(profilerResult), new Devart.SytaTor.ProfilerElement(element.Name, element.Data), headerText);
    }
  }
}
