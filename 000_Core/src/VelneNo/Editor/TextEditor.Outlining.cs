using System.Collections;
using System.Collections.Generic;
using VelneNo.Syntax;

namespace VelneNo.Editor
{
  /// <summary>The display lines' outline ranges under the names 077 calls (edit.DisplayLines).</summary>
  internal partial class TextEditor
  {
    /// <summary>Whether outline ranges are kept and collapsed (the marker switch).</summary>
    public bool AllowOutlining
    {
      get { return GetEditingEnabled(); }
      set { SetEditingEnabled(value); }
    }

    public IOutlineRange GetOutlineRange(int line)
    {
      return FindMarkerOnLine(line);
    }

    public int GetOutlineRanges(IList<IRange> ranges)
    {
      ArrayList list = new ArrayList();
      CollectMarkers(list);
      ranges.Clear();
      foreach (IMarker marker in list)
        ranges.Add(marker);
      return ranges.Count;
    }
  }
}
