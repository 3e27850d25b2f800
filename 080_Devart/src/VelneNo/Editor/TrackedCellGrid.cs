/*
 * Stores LinkedSegment entries: a start position plus an optional CellRange whose end moves along
 * with edits. Row-wide entries use column -1. When an owner bi is set, each change runs between
 * owner.adv(EditAction.h) and owner.rp() in a try/finally. Before rp, the affected rows are passed
 * to adw and EditEventKind.i is ORed into ady through adz. Additions go through PlaceCell and
 * single removals through RemoveCellAt.
 */
using System;
using System.Collections;
using System.Drawing;

namespace VelneNo.Editor
{
  internal class TrackedCellGrid : CellGrid, az, IList, ICollection, IEnumerable
  {
    private bi owner;
    protected IComparer ItemOrder;
    protected IComparer ItemAttributeOrder;

    public TrackedCellGrid()
    {
      this.ItemOrder = (IComparer) new TrackedCellGrid.ItemComparer();
      this.ItemAttributeOrder = (IComparer) new TrackedCellGrid.ItemAttributeComparer();
    }

    public TrackedCellGrid(bi owner)
      : this()
    {
      this.owner = owner;
    }

    /// <summary>
    /// Uses owner without a null check, so it needs the owner constructor. New segments are
    /// appended in the source's order, and rows 0 to int.MaxValue are reported.
    /// </summary>
    public void LoadCells(az source)
    {
      this.owner.adv(VelneNo.Syntax.EditAction.h);
      try
      {
        this.Clear();
        foreach (LinkedSegment segment in source)
          this.Add((object) this.CreateSpannedCell(segment.Line, segment.Column, segment.Offset, segment.LinkIndex, segment.Item));
        this.owner.adw(0, int.MaxValue);
        bi target = this.owner;
        target.adz(target.ady() | EditEventKind.i);
      }
      finally
      {
        this.owner.rp();
      }
    }

    protected virtual LinkedSegment CreateSpannedCell(int line, int column, int offset, int linkIndex, VelneNo.Common.CellRange range) => new LinkedSegment(line, column, offset, linkIndex, range);

    /// <summary>
    /// Routes the base setters through CreateSpannedCell with linkIndex -1 and no range, so they
    /// also store LinkedSegment entries.
    /// </summary>
    protected internal override CaretPosition CreateCell(int line, int column, int offset) => (CaretPosition) this.CreateSpannedCell(line, column, offset, -1, (VelneNo.Common.CellRange) null);

    /// <summary>
    /// Passes no search comparer, so every entry is checked, including those that start before row
    /// y but whose range end can still move; the result is re-sorted with ItemAttributeOrder.
    /// </summary>
    protected internal override bool AdjustCellsInRow(int x, int y, int dx, int dy) => this.AdjustCellsFrom(x, y, dx, dy, (IComparer) null, this.ItemAttributeOrder);

    /// <summary>
    /// The start column is clamped to 0, so a -1 row entry is tested from the row's left edge. The
    /// end is the range's bv() or, with no range, (int.MaxValue, aq). Both points must pass
    /// GeometryHelper.a.
    /// </summary>
    protected internal override bool IntersectsCell(AnnotationBase cell, Rectangle rect)
    {
      Point start = new Point(Math.Max(cell.ar(), 0), cell.aq());
      Point end = !(cell is LinkedSegment) || ((LinkedSegment) cell).Item == null ? new Point(int.MaxValue, cell.aq()) : ((LinkedSegment) cell).Item.bv();
      if (VelneNo.Common.GeometryHelper.a(start, rect))
        return VelneNo.Common.GeometryHelper.a(end, rect, true);
      return false;
    }

    /// <summary>
    /// Moves both the start and, when there is one, the end of the linked range. Returns true
    /// only when either point moved.
    /// </summary>
    protected override bool AdjustCell(int x, int y, int dx, int dy, CaretPosition cell)
    {
      bool changed = false;
      LinkedSegment segment = (LinkedSegment) cell;
      // Column is clamped to 0 for the move but written back only when it was not negative, so a
      // row entry keeps column -1.
      Point position = new Point(Math.Max(segment.Column, 0), segment.Line);
      if (VelneNo.Common.GeometryHelper.a(x, y, dx, dy, ref position, false))
      {
        if (segment.Column >= 0)
          segment.Column = position.X;
        segment.Line = position.Y;
        if (segment.Item != null)
          segment.Item.bu(position);
        changed = true;
      }
      // The range end gets its own test and can move even when the start did not.
      if (segment.Item != null)
      {
        position = segment.Item.bv();
        if (VelneNo.Common.GeometryHelper.a(x, y, dx, dy, ref position, true))
        {
          segment.Item.bw(position);
          changed = true;
        }
      }
      return changed;
    }

    protected virtual void RemoveCellAt(int index, int row)
    {
      if (this.owner != null)
      {
        this.owner.adv(VelneNo.Syntax.EditAction.h);
        try
        {
          this.RemoveAt(index);
          bi target = this.owner;
          target.adz(target.ady() | EditEventKind.i);
          this.owner.adw(row, row);
        }
        finally
        {
          this.owner.rp();
        }
      }
      else
        this.RemoveAt(index);
    }

    /// <summary>
    /// A segment equal under ItemOrder (same Line, Column and LinkIndex) takes the new link data
    /// through CopyLinkFrom rather than a second entry being added; otherwise the new one goes in
    /// at the index b reports. The reported rows run from the range's start Y to its end Y, or are
    /// just position.Y with no range.
    /// </summary>
    public void PlaceCell(Point position, VelneNo.Common.CellRange range, int linkIndex, int offset)
    {
      if (this.owner != null)
        this.owner.adv(VelneNo.Syntax.EditAction.h);
      try
      {
        LinkedSegment segment = this.CreateSpannedCell(position.Y, position.X, offset, linkIndex, range);
        int index;
        if (this.b((object) segment, out index, this.ItemOrder))
          ((LinkedSegment) this.GetCell(index)).CopyLinkFrom(segment);
        else
          this.Insert(index, (object) segment);
        if (this.owner == null)
          return;
        if (range != null) this.owner.adw(range.bt().Y, range.bv().Y);
        else this.owner.adw(position.Y, position.Y);
        bi target = this.owner;
        target.adz(target.ady() | EditEventKind.i);
      }
      finally
      {
        if (this.owner != null)
          this.owner.rp();
      }
    }

    public int GetValueForRow2(int row) => this.GetValueForRow(row);

    public int CollectCellsAtRow(int row, IList cells)
    {
      cells.Clear();
      foreach (LinkedSegment segment in (IEnumerable) this)
      {
        int lastRow = segment.Item == null ? segment.Line : segment.Item.bv().Y;
        if (row >= segment.Line && row <= lastRow)
          cells.Add((object) segment);
      }
      return cells.Count;
    }

    public void AddCell(int row, int linkIndex, int offset) => this.PlaceCell(new Point(-1, row), (VelneNo.Common.CellRange) null, linkIndex, offset);

    public void AddCellFromRange(VelneNo.Common.CellRange range, int linkIndex, int offset) => this.PlaceCell(range.bt(), range, linkIndex, offset);

    public void AddCellAtPoint(Point position, int linkIndex, int offset) => this.PlaceCell(position, (VelneNo.Common.CellRange) null, linkIndex, offset);

    public void AddRowValue(int row, int offset) => this.PlaceCell(new Point(-1, row), (VelneNo.Common.CellRange) null, -1, offset);

    public void RemoveRowValue(int row)
    {
      int index = this.FindRowIndex(row);
      if (index >= 0)
        this.RemoveCellAt(index, row);
    }

    public void ToggleRowValue(int row, int offset)
    {
      if (this.FindRowIndex(row) >= 0)
        this.RemoveRowValue(row);
      else
        this.AddRowValue(row, offset);
    }

    /// <summary>
    /// Scans forward from FindRowIndex while Line equals row and removes the first entry with a
    /// matching Offset; when none matches it adds a row entry instead.
    /// </summary>
    public void ToggleCell(int row, int linkIndex, int offset)
    {
      int index = this.FindRowIndex(row);
      if (index >= 0)
      {
        for (int i = index; i < this.Count; ++i)
        {
          if (((CaretPosition) this.GetCell(i)).Line != row)
            break;
          if (((CaretPosition) this.GetCell(i)).Offset == offset)
          {
            this.RemoveCellAt(i, row);
            return;
          }
        }
      }
      this.AddCell(row, linkIndex, offset);
    }

    public LinkedSegment GetSpannedCell(int index) => this.GetCell(index) as LinkedSegment;

    /// <summary>
    /// Ignores Offset, so PlaceCell merges entries that differ only in offset.
    /// </summary>
    private class ItemComparer : IComparer
    {
      public virtual int Compare(object x, object y)
      {
        LinkedSegment first = (LinkedSegment) x;
        LinkedSegment second = (LinkedSegment) y;
        int result = first.Line - second.Line;
        if (result == 0)
          result = first.Column - second.Column;
        if (result == 0)
          result = first.LinkIndex - second.LinkIndex;
        return result;
      }
    }

    private class ItemAttributeComparer : ItemComparer
    {
      public override int Compare(object x, object y)
      {
        int result = base.Compare(x, y);
        if (result == 0)
          result = ((LinkedSegment) x).Offset - ((LinkedSegment) y).Offset;
        return result;
      }
    }
  }
}
