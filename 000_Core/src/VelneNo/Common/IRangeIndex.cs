using System.Collections;
using System.Drawing;

namespace VelneNo.Common
{
  /// <summary>
  /// A list of text ranges (CellRange: the editor's outlining markers in RangeList, the offset
  /// elements of the collapsed ones in PositionIndex) with an index of them sorted by start
  /// (h(), IndexEntry) that comparers search, lookups by point and by line, and an update count
  /// (f()/g()) that holds back the rebuild (Refresh) until the last g(). Add only lists a range:
  /// the index is rebuilt by Refresh, or filled by the subclass as it adds (PositionIndex).
  /// </summary>
  internal abstract class IRangeIndex : GeometryHelper
  {
    private readonly IndexList index = new IndexList();
    private int updateCount;

    /// <summary>An entry of the index: a range and its place in the list.</summary>
    public class IndexEntry
    {
      private readonly CellRange range;
      private readonly int position;

      public IndexEntry(CellRange range, int position)
      {
        this.range = range;
        this.position = position;
      }

      public CellRange c()
      {
        return range;
      }

      public int GetPosition()
      {
        return position;
      }
    }

    /// <summary>The index, kept sorted by the ranges' starts (equal starts in the order added).</summary>
    public class IndexList : GeometryHelper
    {
      public void a(IndexEntry entry)
      {
        Point start = entry.c().bt();
        int i = Count;
        while (i > 0 && Before(start, ((IndexEntry)this[i - 1]).c().bt()))
          i--;
        Insert(i, entry);
      }
    }

    protected IndexList h()
    {
      return index;
    }

    private static bool Before(Point a, Point b)
    {
      return a.Y < b.Y || (a.Y == b.Y && a.X < b.X);
    }

    private static bool Contains(CellRange range, Point point)
    {
      Point start = range.bt();
      Point end = range.bv();
      return !Before(point, start) && Before(point, end);
    }

    private static bool Covers(CellRange range, int line)
    {
      return range.bt().Y <= line && line <= range.bv().Y;
    }

    public override void Clear()
    {
      base.Clear();
      index.Clear();
    }

    /// <summary>Rebuilds the index from the list.</summary>
    public virtual void Refresh()
    {
      index.Clear();
      for (int i = 0; i < Count; i++)
        index.a(new IndexEntry((CellRange)this[i], i));
    }

    /// <summary>Searches the index with a comparer (Compare(entry, key)); the range found, or null.</summary>
    public object b(object key, IComparer comparer)
    {
      int position;
      if (index.FindSorted(key, out position, comparer))
        return ((IndexEntry)index[position]).c();
      return null;
    }

    /// <summary>Begins an update: the rebuild waits until the matching g().</summary>
    public int f()
    {
      return ++updateCount;
    }

    /// <summary>Ends an update; the last one rebuilds.</summary>
    public int g()
    {
      if (updateCount > 0 && --updateCount == 0)
        Refresh();
      return updateCount;
    }

    /// <summary>How many updates are running.</summary>
    public int i()
    {
      return updateCount;
    }

    /// <summary>True when an edit over the region (left, top)-(right, bottom) touches the range.</summary>
    protected virtual bool ShouldUpdate(CellRange range, int left, int top, int right, int bottom)
    {
      Point start = range.bt();
      Point end = range.bv();
      return !Before(end, new Point(left, top)) && !Before(new Point(right, bottom), start);
    }

    /// <summary>Removes the ranges that lie wholly inside the text from (left, top) to (right, bottom).</summary>
    public virtual bool RemoveInBounds(int left, int top, int right, int bottom)
    {
      bool removed = false;
      Point first = new Point(left, top);
      Point last = new Point(right, bottom);
      for (int i = Count - 1; i >= 0; i--)
      {
        CellRange range = (CellRange)this[i];
        if (!Before(range.bt(), first) && !Before(last, range.bv()))
        {
          RemoveAt(i);
          removed = true;
        }
      }
      if (removed && updateCount == 0)
        Refresh();
      return removed;
    }

    /// <summary>
    /// Moves the ranges after an edit at (x, y) with the editor's deltas (GeometryHelper.UpdatePosition):
    /// text put in at a range's start pushes the range on, text put in at its end stays outside.
    /// True when a range moved; then the index is rebuilt (unless an update is running).
    /// </summary>
    public virtual bool UpdatePositions(int x, int y, int dx, int dy)
    {
      bool moved = false;
      foreach (CellRange range in this)
      {
        Point start = range.bt();
        Point end = range.bv();
        if (UpdatePosition(x, y, dx, dy, ref start, true))
        {
          range.bu(start);
          moved = true;
        }
        if (UpdatePosition(x, y, dx, dy, ref end, false))
        {
          range.bw(end);
          moved = true;
        }
      }
      if (moved && updateCount == 0)
        Refresh();
      return moved;
    }

    public virtual bool RemoveInRect(Rectangle rect)
    {
      return RemoveInBounds(rect.Left, rect.Top, rect.Right, rect.Bottom);
    }

    /// <summary>The innermost range holding the point, or null.</summary>
    public CellRange c(Point point)
    {
      CellRange found = null;
      foreach (CellRange range in this)
        if (Contains(range, point) && (found == null || Before(found.bt(), range.bt())))
          found = range;
      return found;
    }

    /// <summary>The outermost range over the line, or null.</summary>
    public CellRange e(int line)
    {
      CellRange found = null;
      foreach (CellRange range in this)
        if (Covers(range, line) && (found == null || Before(range.bt(), found.bt())))
          found = range;
      return found;
    }

    /// <summary>The innermost range over the line, or null.</summary>
    public CellRange f(int line)
    {
      CellRange found = null;
      foreach (CellRange range in this)
        if (Covers(range, line) && (found == null || Before(found.bt(), range.bt())))
          found = range;
      return found;
    }

    /// <summary>The first range that starts on the line, or null.</summary>
    public CellRange g(int line)
    {
      foreach (CellRange range in this)
        if (range.bt().Y == line)
          return range;
      return null;
    }

    /// <summary>The range that starts at the point, or null.</summary>
    public CellRange fue(Point point)
    {
      foreach (CellRange range in this)
        if (range.bt() == point)
          return range;
      return null;
    }

    public object b(Point point)
    {
      return fue(point);
    }

    public bool a(Point point)
    {
      return c(point) != null;
    }

    public bool a(int line)
    {
      return e(line) != null;
    }

    /// <summary>Fills list with the ranges over the line; their count.</summary>
    public int a(IList list, int line)
    {
      list.Clear();
      foreach (CellRange range in this)
        if (Covers(range, line))
          list.Add(range);
      return list.Count;
    }

    /// <summary>Fills list with the ranges that start on the line; their count.</summary>
    public int b(IList list, int line)
    {
      list.Clear();
      foreach (CellRange range in this)
        if (range.bt().Y == line)
          list.Add(range);
      return list.Count;
    }

    /// <summary>Fills list with the ranges holding the point; their count.</summary>
    public int a(IList list, Point point)
    {
      list.Clear();
      foreach (CellRange range in this)
        if (Contains(range, point))
          list.Add(range);
      return list.Count;
    }

    /// <summary>Fills list with the ranges that start from start up to (not including) end; their count.</summary>
    public int a(IList list, Point start, Point end)
    {
      list.Clear();
      foreach (CellRange range in this)
        if (!Before(range.bt(), start) && Before(range.bt(), end))
          list.Add(range);
      return list.Count;
    }

    /// <summary>Fills list with every range; their count.</summary>
    public int b(IList list)
    {
      list.Clear();
      foreach (CellRange range in this)
        list.Add(range);
      return list.Count;
    }

    public IList b()
    {
      return this;
    }

    public IList e()
    {
      return this;
    }

    /// <summary>Removes the innermost range holding the point.</summary>
    public void e(Point point)
    {
      CellRange range = c(point);
      if (range != null)
      {
        Remove(range);
        if (updateCount == 0)
          Refresh();
      }
    }

    /// <summary>Removes the ranges that start on the line.</summary>
    public void h(int line)
    {
      bool removed = false;
      for (int i = Count - 1; i >= 0; i--)
        if (((CellRange)this[i]).bt().Y == line)
        {
          RemoveAt(i);
          removed = true;
        }
      if (removed && updateCount == 0)
        Refresh();
    }
  }
}
