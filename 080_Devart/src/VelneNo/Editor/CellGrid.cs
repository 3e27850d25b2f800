/*
 * Keeps an ordered list of annotation cells and finds, replaces, moves and removes them by key.
 * Lookups pass a key of another type (an int row, a Point or a span) to b or ftv with one of the
 * nested comparers, and each key comparer puts the stored cell on the left and the key on the
 * right. The setters use the reported index either to replace the matching cell or as the
 * insertion point. The collect and remove walks stop at the first cell outside the row or range,
 * so they depend on that order. Subclasses change how cells are created, moved and hit-tested by
 * overriding the virtual members.
 */
using System;
using System.Drawing;
using System.Collections;

namespace VelneNo.Editor
{
  [System.Reflection.DefaultMember("Item")]
  internal class CellGrid : VelneNo.Common.GeometryHelper
  {
    protected IComparer RowKeyComparer;

    protected IComparer PointComparer;

    protected IComparer CellComparer;

    protected IComparer RangeComparer;

    public CellGrid()
    {
      this.RowKeyComparer = new CellGrid.RowKeyComparer2();
      this.PointComparer = new CellGrid.PointComparer2();
      this.CellComparer = new CellGrid.RowColumnComparer();
      this.RangeComparer = new CellGrid.RangeComparer2();
    }

    protected internal virtual CaretPosition CreateCell(int line, int column, int offset) => new CaretPosition(line, column, offset);

    /// <summary>
    /// Moves the point (Column, Line) through GeometryHelper.a, whose last argument is true only
    /// when Column is non-zero; on a reported change Line always takes the new Y, but Column is
    /// kept when Offset is int.MaxValue.
    /// </summary>
    protected virtual bool AdjustCell(int x, int y, int dx, int dy, CaretPosition cell)
    {
      Point position = new Point(cell.Column, cell.Line);
      if (VelneNo.Common.GeometryHelper.a(x, y, dx, dy, ref position, !(position.X == 0)))
      {
        if (cell.Offset != int.MaxValue)
          cell.Column = position.X;
        cell.Line = position.Y;
        return true;
      }
      return false;
    }

    /// <summary>
    /// Starts at 0 when there is no search comparer, otherwise at the index b reports for row y,
    /// and adjusts every cell from there to the end; a negative start adjusts nothing. It re-sorts
    /// only when a cell changed, because moved cells can fall out of order.
    /// </summary>
    protected virtual bool AdjustCellsFrom(int x, int y, int dx, int dy, IComparer searchComparer, IComparer sortComparer)
    {
      int start = 0;
      if (searchComparer != null)
        this.b((object) y, out start, searchComparer);
      if (start >= 0)
      {
        bool changed = false;
        for (int i = start; i < this.Count; ++i)
          if (this.AdjustCell(x, y, dx, dy, (CaretPosition) this.GetCell(i)))
            changed = true;
        if (changed)
        {
          if (sortComparer != null)
            this.Sort(sortComparer);
          return true;
        }
      }
      return false;
    }

    protected internal virtual bool IntersectsCell(AnnotationBase cell, Rectangle rect)
    {
      if (cell.@as() == int.MaxValue)
      {
        if (VelneNo.Common.GeometryHelper.a(new Point(0, cell.aq()), rect))
        {
          if (rect.Width != int.MaxValue)
            return VelneNo.Common.GeometryHelper.a(new Point(int.MaxValue, cell.aq()), rect);
          return true;
        }
        return false;
      }
      return VelneNo.Common.GeometryHelper.a(new Point(cell.ar(), cell.aq()), rect);
    }

    /// <summary>
    /// Yields -1 when nothing matches, so a stored value of -1 looks the same as no match.
    /// </summary>
    protected internal int GetValueForRow(int row)
    {
      int index;
      if (this.b((object) row, out index, this.RowKeyComparer))
        return this.GetCell(index).@as();
      return -1;
    }

    protected internal int GetValueInRange(Point start, Point end, IComparer comparer)
    {
      VelneNo.Common.MutableTextSpan span = new VelneNo.Common.MutableTextSpan(start, end);
      int index;
      if (this.b((object) span, out index, comparer))
        return this.GetCell(index).@as();
      return -1;
    }

    /// <summary>
    /// Clears cells first, then copies cells forward from the index b reports while the comparer
    /// still returns 0 for the span, and returns how many it copied.
    /// </summary>
    protected internal int CollectCellsInRange(Point start, Point end, IList cells, IComparer comparer)
    {
      cells.Clear();
      VelneNo.Common.MutableTextSpan span = new VelneNo.Common.MutableTextSpan(start, end);
      int index;
      if (this.b((object) span, out index, comparer))
      {
        for (int i = index; i < this.Count && comparer.Compare((object) this.GetCell(i), (object) span) == 0; ++i)
          cells.Add((object) this.GetCell(i));
      }
      return cells.Count;
    }

    /// <summary>
    /// An existing cell at the same (ar, aq) is replaced; otherwise the new cell goes in at the
    /// reported index.
    /// </summary>
    protected internal void SetCell(AnnotationBase cell)
    {
      int index;
      if (this.b((object) new Point(cell.ar(), cell.aq()), out index, this.PointComparer))
        this.RemoveAt(index);
      this.Insert(index, (object) cell);
    }

    protected internal void SetRowValue(int row, int value)
    {
      int index;
      if (this.b((object) row, out index, this.RowKeyComparer))
        this.RemoveAt(index);
      this.Insert(index, (object) this.CreateCell(row, 0, value));
    }

    protected internal void SetCellValue(int row, int column, int value)
    {
      int index;
      if (this.b((object) new Point(column, row), out index, this.PointComparer))
        this.RemoveAt(index);
      this.Insert(index, (object) this.CreateCell(row, column, value));
    }

    protected internal void RemoveValue(int value)
    {
      int index = this.FindValueIndex(value);
      if (index >= 0)
        this.RemoveAt(index);
    }

    /// <summary>
    /// Walks backwards from the index ftv reports and removes cells while aq equals row, stopping
    /// at the first other row; nothing is removed when ftv returns false.
    /// </summary>
    protected internal void RemoveRowCells(int row)
    {
      int index = 0;
      if (this.ftv((object) row, out index, this.RowKeyComparer))
      {
        for (int i = index; i >= 0; --i)
        {
          if (this.GetCell(i).aq() != row)
            return;
          this.RemoveAt(i);
        }
      }
    }

    /// <summary>
    /// Only ftv's index is used, clamped to Count - 1 so the walk starts on a real element. Walking
    /// backwards, it stops once aq drops below rect.Top, and removing at i leaves the lower, not
    /// yet visited indices where they were.
    /// </summary>
    protected internal virtual bool RemoveCellsInRect(Rectangle rect)
    {
      bool removed = false;
      int index;
      this.ftv((object) rect.Bottom, out index, this.RowKeyComparer);
      if (index >= 0)
      {
        for (int i = Math.Min(index, this.Count - 1); i >= 0; --i)
        {
          AnnotationBase cell = this.GetCell(i);
          if (cell.aq() < rect.Top)
            break;
          if (this.IntersectsCell(cell, rect))
          {
            removed = true;
            this.RemoveAt(i);
          }
        }
      }
      return removed;
    }

    protected internal virtual bool AdjustCellsInRow(int x, int y, int dx, int dy) => this.AdjustCellsFrom(x, y, dx, dy, this.RowKeyComparer, this.CellComparer);

    public int FindRowIndex(int row)
    {
      int index;
      if (this.b((object) row, out index, this.RowKeyComparer))
        return index;
      return -1;
    }

    public int FindValueIndex(int value)
    {
      for (int i = 0; i < this.Count; ++i)
      {
        if (this.GetCell(i).@as() == value)
          return i;
      }
      return -1;
    }

    public AnnotationBase GetCell(int index) => this[index] as AnnotationBase;

    private class RowColumnComparer : IComparer
    {
      public int Compare(object x, object y)
      {
        AnnotationBase first = (AnnotationBase) x;
        AnnotationBase second = (AnnotationBase) y;
        int result = first.aq() - second.aq();
        if (result == 0)
          result = first.ar() - second.ar();
        if (result == 0)
          result = first.@as() - second.@as();
        return result;
      }
    }

    private class RowKeyComparer2 : IComparer
    {
      public int Compare(object x, object y) => ((AnnotationBase) x).aq() - (int) y;
    }

    private class PointComparer2 : IComparer
    {
      public int Compare(object x, object y)
      {
        AnnotationBase cell = (AnnotationBase) x;
        Point point = (Point) y;
        int result = cell.aq() - point.Y;
        if (result == 0)
          result = cell.ar() - point.X;
        return result;
      }
    }

    /// <summary>
    /// Treats the key as a half-open range from bt() to bv() in row-then-column order: 0 inside, -1
    /// before, 1 at or after the end. With start (2, 1) and end (0, 3) as (X, Y), a cell at aq 1,
    /// ar 2 gives 0, at aq 1, ar 1 gives -1, and at aq 3, ar 0 gives 1.
    /// </summary>
    private class RangeComparer2 : IComparer
    {
      public int Compare(object x, object y)
      {
        AnnotationBase cell = (AnnotationBase) x;
        Point start = ((VelneNo.Common.CellRange) y).bt();
        Point end = ((VelneNo.Common.CellRange) y).bv();
        if (cell.aq() < start.Y || cell.aq() == start.Y && cell.ar() < start.X)
          return -1;
        if (cell.aq() > end.Y || cell.aq() == end.Y && cell.ar() >= end.X)
          return 1;
        return 0;
      }
    }
  }
}
