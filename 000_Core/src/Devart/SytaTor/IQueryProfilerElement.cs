namespace Devart.SytaTor
{
  /// <summary>
  /// One element of a profiling session (a session, a plan, statistics) that the query profiler's view lists and shows.
  /// </summary>
  public interface IQueryProfilerElement
  {
  }
}
