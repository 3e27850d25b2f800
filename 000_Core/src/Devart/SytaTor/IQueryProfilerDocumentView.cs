namespace Devart.SytaTor
{
  /// <summary>
  /// The profiler document's view of its results: a profiling result is added to the history and shown.
  /// </summary>
  public interface IQueryProfilerDocumentView
  {
    void AddItem(IQueryProfilerElement profilerElement);

    void BeginUpdate();

    void EndUpdate();

    double? GetProgressOfPlanExecution();

    void ShowItem(IQueryProfilerElement element, ProfilerElementType elementType);
  }
}
