using System.Collections;
using System.Drawing;

namespace VelneNo.Common
{
  /// <summary>
  /// A sorted list of the editor (spans, wrap points, markers, cells, xml nodes) with the position
  /// arithmetic they share. The search keeps the probed index in <see cref="ftu"/> while it asks
  /// the comparer (TextEditor's SpanEndComparer counts the spans before the probe with it); the
  /// comparer is called as Compare(element, key), and on a match the search goes on to the right,
  /// so a floor comparer (0 for every entry at or before the key) lands on the last such entry.
  /// </summary>
  internal class GeometryHelper : ArrayList
  {
    /// <summary>The index the running search is comparing.</summary>
    public int ftu;

    public GeometryHelper()
    {
    }

    /// <summary>
    /// Finds key; true when an entry compares equal, index then is the last such entry, else the
    /// index where key would be inserted.
    /// </summary>
    public bool FindSorted(object key, out int index, IComparer comparer)
    {
      int lo = 0;
      int hi = Count - 1;
      bool found = false;
      while (lo <= hi)
      {
        int mid = (lo + hi) >> 1;
        ftu = mid;
        int result = comparer.Compare(this[mid], key);
        if (result < 0)
          lo = mid + 1;
        else if (result > 0)
          hi = mid - 1;
        else
        {
          found = true;
          lo = mid + 1;
        }
      }
      index = found ? lo - 1 : lo;
      return found;
    }

    /// <summary>
    /// Finds key like FindSorted, but on a match index is the first entry that compares equal, so
    /// a run of equal entries is read forward from it (CellGrid's row and range lookups); else the
    /// index where key would be inserted.
    /// </summary>
    public bool b(object key, out int index, IComparer comparer)
    {
      int lo = 0;
      int hi = Count - 1;
      bool found = false;
      while (lo <= hi)
      {
        int mid = (lo + hi) >> 1;
        ftu = mid;
        int result = comparer.Compare(this[mid], key);
        if (result < 0)
          lo = mid + 1;
        else if (result > 0)
          hi = mid - 1;
        else
        {
          found = true;
          hi = mid - 1;
        }
      }
      index = lo;
      return found;
    }

    public bool ftv(object key, out int index, IComparer comparer)
    {
      return FindSorted(key, out index, comparer);
    }

    public bool a(object key, out int index, IComparer comparer)
    {
      return FindSorted(key, out index, comparer);
    }

    public bool BinarySearch(object key, out int index, IComparer comparer)
    {
      return FindSorted(key, out index, comparer);
    }

    public bool FindIndex(object key, out int index, IComparer comparer)
    {
      return FindSorted(key, out index, comparer);
    }

    /// <summary>
    /// Moves position after an edit at (x, y), the deltas taken as the editor reports them: an
    /// insertion ends at (x + dx, y + dy); a removal (dy &lt; 0, or dy == 0 and dx &lt; 0) took the
    /// text from (x, y) to (x - dx, y - dy). Text after the edit on its last line shifts by dx
    /// columns, later lines by dy. A position exactly at the edit point moves only when stick is
    /// true; one inside a removed range goes to the edit point. True when it changed.
    /// </summary>
    public static bool UpdatePosition(int x, int y, int dx, int dy, ref Point position, bool stick)
    {
      if (position.Y < y || (position.Y == y && (position.X < x || (position.X == x && !stick))))
        return false;
      Point old = position;
      if (dy < 0 || (dy == 0 && dx < 0))
      {
        int endY = y - dy;
        int endX = x - dx;
        if (position.Y < endY || (position.Y == endY && position.X <= endX))
          position = new Point(x, y);
        else if (position.Y == endY)
          position = new Point(position.X + dx, y);
        else
          position = new Point(position.X, position.Y + dy);
      }
      else if (position.Y == y)
        position = new Point(position.X + dx, position.Y + dy);
      else
        position = new Point(position.X, position.Y + dy);
      return position != old;
    }

    public static bool a(int x, int y, int dx, int dy, ref Point position, bool stick)
    {
      return UpdatePosition(x, y, dx, dy, ref position, stick);
    }

    /// <summary>SyntaxNode.ShiftBounds' name for UpdatePosition.</summary>
    public static bool InBounds(int x, int y, int dx, int dy, ref Point position, bool stick)
    {
      return UpdatePosition(x, y, dx, dy, ref position, stick);
    }

    /// <summary>True when point lies in rect (text coordinates: X column, Y line; Right/Bottom excluded).</summary>
    public static bool InsideRect(Point point, Rectangle rect)
    {
      return InsideRect(point, rect, false);
    }

    /// <summary>
    /// True when point lies in the text range rect spans (from (Left, Top) to (Right, Bottom));
    /// the end point itself counts only when inclusive is true.
    /// </summary>
    public static bool InsideRect(Point point, Rectangle rect, bool inclusive)
    {
      if (point.Y < rect.Top || point.Y > rect.Bottom)
        return false;
      if (point.Y == rect.Top && point.X < rect.Left)
        return false;
      if (point.Y == rect.Bottom)
        return inclusive ? point.X <= rect.Right : point.X < rect.Right;
      return true;
    }

    /// <summary>SyntaxNode's name for InsideRect (the end point excluded).</summary>
    public static bool Contains(Point point, Rectangle rect)
    {
      return InsideRect(point, rect);
    }

    public static bool a(Point point, Rectangle rect)
    {
      return InsideRect(point, rect);
    }

    public static bool a(Point point, Rectangle rect, bool inclusive)
    {
      return InsideRect(point, rect, inclusive);
    }
  }
}
