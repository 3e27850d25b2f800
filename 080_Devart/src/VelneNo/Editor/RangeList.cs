/*
 * Keeps markers in its base list and derives from them, in Rebuild, a PositionIndex of
 * OffsetElements that ShiftPoint and ResolvePoint then use to map points. Removals that change
 * something, Clear and Refresh rebuild the index, and a RangeMarker whose Enabled flag changes
 * calls Rebuild directly.
 */
using System;
using System.Collections;
using System.Drawing;
using VelneNo.Common;
using VelneNo.Syntax;

namespace VelneNo.Editor
{
  internal class RangeList : IRangeIndex
  {
    private PositionIndex positions;
    private TextEditor editor;

    public RangeList(TextEditor editor)
    {
      this.editor = editor;
      this.positions = new PositionIndex();
    }

    public override bool RemoveInRect(Rectangle rect)
    {
      bool flag = base.RemoveInRect(rect);
      if (flag)
        this.Rebuild((IMarker) null, false);
      return flag;
    }

    public override bool RemoveInBounds(int left, int top, int right, int bottom)
    {
      bool flag = base.RemoveInBounds(left, top, right, bottom);
      // The index is rebuilt only when both the base list and the position index removed
      // something.
      if (flag && this.positions.RemoveInBounds(left, top, right, bottom))
        this.Rebuild((IMarker) null, false);
      return flag;
    }

    public bool IsEmptyAt(Point point)
    {
      return this.positions.c(point) == null;
    }

    public bool IsEmptyLine(int line)
    {
      return this.positions.e(line) == null;
    }

    public void ResolveLine(ref int line)
    {
      CellRange range = this.positions.e(line);
      if (range == null)
        return;
      line = range.bt().Y;
    }

    public override void Clear()
    {
      base.Clear();
      this.positions.Clear();
      this.Rebuild((IMarker) null, true);
    }

    public override void Refresh()
    {
      base.Refresh();
      this.Rebuild((IMarker) null, true);
    }

    public void Rebuild(IMarker marker, bool notify)
    {
      if (this.i() > 0)
        return;
      Point point = Point.Empty;
      int columnShift = 0;
      int lineShift = 0;
      this.positions.Clear();
      int lineCount = this.editor.GetTextBuffer().Count;
      this.positions.f();
      try
      {
        foreach (IMarker item in this)
        {
          // Only disabled markers that fail bz() and whose start lies outside the elements already
          // added in this loop produce an element.
          if (!item.Enabled && !item.bz() && this.IsEmptyAt(item.bt()))
          {
            lineShift += Math.Min(item.bv().Y, lineCount - 1) - Math.Min(item.bt().Y, lineCount - 1);
            // The column total restarts when a marker begins on a line other than the previous
            // marker's end line.
            if (item.bt().Y != point.Y)
              columnShift = 0;
            // A marker from (4, 2) to (30, 2) showing three characters adds 30 - 4 - 3 = 23.
            columnShift += item.bv().X - item.bt().X - item.DisplayText.Length;
            // Totals are stored negated and the element has no owner, so its DisplayText returns
            // its label and its Enabled setter never rebuilds.
            this.positions.Add((object) new OffsetElement((RangeList) null, item.bt(), item.bv(), -columnShift, -lineShift, 0, item.DisplayText));
            point = item.bv();
          }
        }
      }
      finally
      {
        this.positions.g();
      }
      // The final line total is what ElementCount reports.
      this.positions.Version = lineShift;
      if (!notify)
        return;
      this.editor.SelectMarkerRange(marker);
    }

    public void ShiftPoint(ref Point point, bool toStart)
    {
      this.positions.ShiftPointForward(ref point, toStart);
    }

    public void ResolvePoint(ref Point point)
    {
      CellRange range = this.positions.c(point);
      // A point inside an element snaps to that element's bt() point before the backward shift.
      if (range != null)
        point = range.bt();
      this.positions.ShiftPointBackward(ref point);
    }

    public CellRange ItemAt(Point point)
    {
      return this.positions.fue(point);
    }

    public int FindIndex(int line, IList list)
    {
      return this.positions.a(list, line);
    }

    public CellRange ItemByLine(int line)
    {
      return this.positions.g(line);
    }

    public int ResolveLineY(int line)
    {
      Point point = new Point(0, line);
      this.ResolvePoint(ref point);
      return point.Y;
    }

    public int ResolveLineRaw(int line)
    {
      Point point = new Point(0, line);
      this.ShiftPoint(ref point, false);
      return point.Y;
    }

    public TextEditor Editor
    {
      get
      {
        return this.editor;
      }
    }

    public IList Elements
    {
      get
      {
        return (IList) this.positions;
      }
    }

    public int ElementCount
    {
      get
      {
        return this.positions.Version;
      }
    }
  }
}
