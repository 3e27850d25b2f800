using System.Collections;
using VelneNo.Editor.TextSource;

namespace VelneNo.Editor
{
  /// <summary>
  /// The source as the gutter and the printer read it: which lines were changed (and whether
  /// before the last save), the bookmarks (the numbered markers of the selection layer), the
  /// line-style cells (the marker layer) and whether the text carries colours.
  /// </summary>
  internal partial class SourceEditor
  {
    /// <summary>
    /// True when an edit recorded in the undo history was made on <paramref name="line"/>;
    /// <paramref name="saved"/> tells that every such edit lies before the save point.
    /// </summary>
    public bool IsLineModified(int line, out bool saved)
    {
      bool modifiedLine = false;
      saved = true;
      for (int i = 0; i < undoList.Count; i++)
      {
        CellContext item = undoList[i] as CellContext;
        if (item == null || item.Host == UndoOperation.Navigate || item.Location.Y != line)
          continue;
        modifiedLine = true;
        if (i > savedUndoIndex)
          saved = false;
      }
      if (!modifiedLine)
        saved = false;
      return modifiedLine;
    }

    /// <summary>The bookmarks: positions with their number (Offset; int.MaxValue unnumbered).</summary>
    public MarkerList GetBookmarks()
    {
      return selectionLayer;
    }

    /// <summary>The cells that give lines their styles.</summary>
    public TrackedCellGrid GetLineStyleCells()
    {
      return markerLayer;
    }

    /// <summary>Whether the text carries colours (a syntax service colours it).</summary>
    public bool HasLineStyles()
    {
      return abz();
    }
  }
}
