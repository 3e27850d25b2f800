namespace Devart.SytaTor
{
  /// <summary>
  /// What a query profiling run asks the server for (PlanOnly: the execution plan without running the query).
  /// </summary>
  public interface IQueryProfilingParameters
  {
    bool PlanOnly { get; set; }
  }
}
