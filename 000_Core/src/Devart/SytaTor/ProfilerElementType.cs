namespace Devart.SytaTor
{
  /// <summary>
  /// The kind of profiler element the query profiler's view shows.
  /// </summary>
  public enum ProfilerElementType
  {
    None
  }
}
