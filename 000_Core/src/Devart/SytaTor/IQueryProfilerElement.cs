using System.Collections.Generic;

namespace Devart.SytaTor
{
  /// <summary>
  /// One element of a profiling session (a session, a plan, statistics) that the query profiler's view lists and shows.
  /// </summary>
  public interface IQueryProfilerElement
  {
    object Data { get; }

    IList<IQueryProfilerElement> Elements { get; }

    ProfilerElementType ElementType { get; }

    bool HasWarning { get; set; }

    string Name { get; set; }

    IQueryProfilerElement Parent { get; set; }

    IQueryProfilerElement FindElement(ProfilerElementType elementType);
  }
}
