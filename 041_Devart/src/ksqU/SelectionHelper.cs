/*
 * Static queries on a compare unit's editor selection. They answer whether the selection spans the
 * whole text, whether it covers several lines, and which lines it covers.
 */
using System;
using VelneNo.Common;
using VelneNo.Editor;

namespace ksqU
{
  internal static class SelectionHelper
  {
    #region methods

    public static bool IsAllTextSelected(Devart.SytaTor.TextComparer.CompareUnit unit)
    {
      if (unit == null)
      {
        throw new ArgumentNullException("unit");
      }

      // Only the lengths are compared, so an empty selection in an empty document also counts as
      // all text.
      return unit.Editor.SelectedText.Length == unit.Editor.TextLength;
    }

    public static bool IsMultilineSelection(Devart.SytaTor.TextComparer.CompareUnit unit)
    {
      if (unit == null)
      {
        throw new ArgumentNullException("unit");
      }

      if (unit.Editor == null)
      {
        return false;
      }

      Devart.Shell.TextSpan span = unit.Editor.Selection;

      // A selection that ends at column 0 does not count its bottom line. A multiline selection
      // must cover at least two lines, or three when the bottom line is not counted.
      int lines = 1;
      if (span.Right == 0)
      {
        ++lines;
      }

      return !span.IsEmpty &&
             !(span.Top + lines > span.Bottom);
    }

    public static void GetSelectedLines(Devart.SytaTor.TextComparer.CompareUnit unit, out int firstLine, out int lastLine)
    {
      if (unit == null)
      {
        throw new ArgumentNullException("unit");
      }

      // Both stay -1 when the selection is empty.
      firstLine = -1;
      lastLine = -1;

      Devart.Shell.TextSpan s = unit.Editor.Selection;
      if (!s.IsEmpty)
      {
        firstLine = s.Top;
        lastLine = s.Bottom;
        if (s.Right == 0)
        {
          if (lastLine != unit.Editor.LinesCount - 1 ||
              unit.Editor.GetLineLength(lastLine) != 0)
          {
                        lastLine--;
          }
        }
      }
    }

    #endregion methods
  }
}
