using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Devart.Shell.Common.Utils
{
  /// <summary>
  /// Helpers of the editors' find and replace (TextEditorBase.MultiReplace).
  /// </summary>
  public class FindReplaceUtils
  {
    /// <summary>
    /// Replaces each span with its text, the last span in the text first, so that the spans
    /// before it keep their places. A span that already holds its text is left alone. The caret
    /// is moved with the edits: after a replaced span it shifts by the change, inside one it keeps
    /// its column from the span's start as far as the new text reaches.
    /// </summary>
    public static void MultiReplace(Func<Point, Point, string> getText, Func<Point, Point, string, bool> replaceText,
      ref Point position, IEnumerable<KeyValuePair<TextSpan, string>> items)
    {
      if (getText == null)
        throw new ArgumentNullException("getText");
      if (replaceText == null)
        throw new ArgumentNullException("replaceText");
      if (items == null)
        return;
      List<KeyValuePair<TextSpan, string>> ordered = items
        .OrderByDescending(item => item.Key.Start.Y)
        .ThenByDescending(item => item.Key.Start.X)
        .ToList();
      foreach (KeyValuePair<TextSpan, string> item in ordered)
      {
        Point start = item.Key.Start;
        Point end = item.Key.End;
        string text = item.Value ?? string.Empty;
        if (getText(start, end) == text)
          continue;
        if (!replaceText(start, end, text))
          continue;
        position = MovePoint(position, start, end, text);
      }
    }

    /// <summary>Where a point stands after the text from start to end is replaced by text.</summary>
    private static Point MovePoint(Point point, Point start, Point end, string text)
    {
      string[] lines = text.Split(new[] { "\r\n", "\n", "\r" }, StringSplitOptions.None);
      int lastLength = lines[lines.Length - 1].Length;
      Point newEnd = lines.Length == 1
        ? new Point(start.X + lastLength, start.Y)
        : new Point(lastLength, start.Y + lines.Length - 1);
      if (Compare(point, start) <= 0)
        return point;
      if (Compare(point, end) >= 0)
      {
        if (point.Y == end.Y)
          return new Point(newEnd.X + point.X - end.X, newEnd.Y);
        return new Point(point.X, point.Y + newEnd.Y - end.Y);
      }
      if (point.Y == start.Y && lines.Length == 1)
        return new Point(Math.Min(point.X, newEnd.X), start.Y);
      return newEnd;
    }

    private static int Compare(Point a, Point b)
    {
      return a.Y != b.Y ? a.Y.CompareTo(b.Y) : a.X.CompareTo(b.X);
    }
  }
}
