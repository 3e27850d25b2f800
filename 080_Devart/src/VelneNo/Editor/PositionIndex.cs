/*
 * Indexes OffsetElement entries and maps points between two coordinate systems using each
 * element's ColumnShift and LineShift. ShiftPointForward finds an element with the end comparer
 * and undoes its negated shifts, while ShiftPointBackward finds one with the start comparer and
 * adds them. RangeList fills and rebuilds the index.
 */
using System.Collections;
using System.Drawing;
using VelneNo.Common;

namespace VelneNo.Editor
{
  internal class PositionIndex : IRangeIndex
  {
    private IComparer startComparer;
    private IComparer endComparer;
    private int version;

    public PositionIndex()
    {
      this.startComparer = (IComparer) new PositionIndex.StartPointComparer();
      this.endComparer = (IComparer) new PositionIndex.EndPointComparer();
    }

    protected override bool ShouldUpdate(CellRange range, int left, int top, int right, int bottom)
    {
      int x1 = range.bv().X;
      Point point = range.bt();
      int width = x1 - point.X;
      int y1 = range.bv().Y;
      Point start = range.bt();
      int height = y1 - start.Y;
      // The extent is read before the base call, so the result is true only if the base agrees and
      // the size changed; moving both points by the same amount gives false.
      if (base.ShouldUpdate(range, left, top, right, bottom))
      {
        if (range.bv().X - range.bt().X == width)
          return range.bv().Y - range.bt().Y != height;
        else
          return true;
      }
      else
        return false;
    }

    public override int Add(object value)
    {
      int index = base.Add(value);
      this.h().a(new IRangeIndex.IndexEntry((CellRange) value, index));
      return index;
    }

    public void ShiftPointForward(ref Point point, bool toStart)
    {
      OffsetElement element = this.b((object) point, this.endComparer) as OffsetElement;
      if (element == null)
        return;
      Point end1 = element.bv();
      int line = end1.Y + element.LineShift;
      Point end2 = element.bv();
      int column = end2.X + element.ColumnShift;
      // int.MaxValue coordinates stay unchanged. Point (20, 2) becomes X 20 + (30 - 18) = 32, then
      // Y 2 + (4 - 2) = 4.
      if (point.Y == line && point.X != int.MaxValue)
      {
        int shiftedX = column;
        if (point.X < shiftedX)
        {
          // With toStart, a point left of the shifted column moves to where the display text
          // begins, on the element's bt() line.
          if (toStart)
          {
            point.X = shiftedX - element.DisplayText.Length;
            point.Y = element.bt().Y;
            return;
          }
        }
        if (point.X < shiftedX)
          point.X = shiftedX;
        point.X = point.X + (element.bv().X - shiftedX);
      }
      if (point.Y == int.MaxValue)
        return;
      point.Y = point.Y + (element.bv().Y - line);
    }

    public void ShiftPointBackward(ref Point point)
    {
      OffsetElement element = this.b((object) point, this.startComparer) as OffsetElement;
      if (element == null)
        return;
      if (point.Y == element.bv().Y && point.X != int.MaxValue)
        point.X += element.ColumnShift;
      if (point.Y == int.MaxValue)
        return;
      point.Y += element.LineShift;
    }

    public int Version
    {
      get
      {
        return this.version;
      }
      set
      {
        this.version = value;
      }
    }

    private class StartPointComparer : IComparer
    {
      public int Compare(object x, object y)
      {
        Point point1 = ((IRangeIndex.IndexEntry) x).c().bv();
        Point point2 = (Point) y;
        // Returns 1 when the point comes before the entry's bv() point in line-then-column order,
        // otherwise 0, never a negative value.
        if (point2.Y < point1.Y || point2.Y == point1.Y && point2.X < point1.X)
          return 1;
        else
          return 0;
      }
    }

    private class EndPointComparer : IComparer
    {
      public int Compare(object x, object y)
      {
        OffsetElement element = ((IRangeIndex.IndexEntry) x).c() as OffsetElement;
        Point point1 = element.bv();
        int line = point1.Y + element.LineShift;
        Point point2 = element.bv();
        // The threshold backs off by the text length minus one: shifted column 18 with three
        // characters gives 16.
        int num = point2.X + element.ColumnShift - (element.DisplayText.Length - 1);
        Point point3 = (Point) y;
        if (point3.Y < line || point3.Y == line && point3.X < num)
          return 1;
        else
          return 0;
      }
    }
  }
}
