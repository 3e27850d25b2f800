using System.Collections.Generic;

namespace Devart.Shell.Compare
{
  /// <summary>
  /// The file and folder path histories of the compare views' browse boxes, one of each for
  /// every unit (side) index; a history is made on first request and kept for the session.
  /// </summary>
  public static class PathHistoryStore
  {
    private static readonly Dictionary<int, PathHistory> files = new Dictionary<int, PathHistory>();
    private static readonly Dictionary<int, PathHistory> folders = new Dictionary<int, PathHistory>();

    public static PathHistory GetFiles(int unitIndex)
    {
      return Get(files, unitIndex);
    }

    public static PathHistory GetFolders(int unitIndex)
    {
      return Get(folders, unitIndex);
    }

    private static PathHistory Get(Dictionary<int, PathHistory> histories, int unitIndex)
    {
      lock (histories)
      {
        PathHistory history;
        if (!histories.TryGetValue(unitIndex, out history))
        {
          history = new PathHistory();
          histories.Add(unitIndex, history);
        }
        return history;
      }
    }
  }
}
