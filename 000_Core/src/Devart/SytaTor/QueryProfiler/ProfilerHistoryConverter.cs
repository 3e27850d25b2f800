using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Devart.SytaTor.QueryProfiler
{
  /// <summary>
  /// The query profiler's runs (ProfilerHistoryElement of Devart.SytaTor.QueryProfiler) and the runs that the
  /// registered history serializer (002's SqlProfilerHistorySerializer) and 002's views read and write: the same
  /// SQL, date, duration, name, server version and properties; a child element is named by its element type.
  /// </summary>
  public static class ProfilerHistoryConverter
  {
    public static Devart.SytaTor.ProfilerHistoryElement ToSerialized(ProfilerHistoryElement run)
    {
      if (run == null)
        return null;
      var elements = (run.Elements ?? new List<IQueryProfilerElement>()).Select(e => new Devart.SytaTor.ProfilerElement(e.ElementType.ToString(), e.Data));
      return new Devart.SytaTor.ProfilerHistoryElement(run.SqlText, run.Date, run.Duration, run.Properties, elements.ToArray())
        { DisplayName = run.DisplayName, ServerVersionNumber = run.ServerVersionNumber };
    }

    public static ProfilerHistoryElement ToQueryProfiler(Devart.SytaTor.ProfilerHistoryElement run)
    {
      var elements = (run.Elements ?? new Devart.SytaTor.ProfilerElement[0]).Select(e =>
      {
        ProfilerElementType type;
        return (IQueryProfilerElement)new ProfilerElement(Enum.TryParse(e.Name, out type) ? type : ProfilerElementType.None, e.Data);
      });
      return new ProfilerHistoryElement(run.SqlText, run.Date, run.Duration, run.Properties, elements)
        { DisplayName = run.DisplayName, ServerVersionNumber = run.ServerVersionNumber };
    }
  }
}
