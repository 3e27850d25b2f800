/*
 * A RangeMarker with public column and line shifts, which RangeList.Rebuild sets to negated
 * running totals for PositionIndex to apply.
 */
using System.Drawing;

namespace VelneNo.Editor
{
  internal class OffsetElement : RangeMarker
  {
    public int ColumnShift;
    public int LineShift;

    public OffsetElement(RangeList owner, Point start, Point end, int columnShift, int lineShift, int column, string label)
      : base(owner, start, end, column, label)
    {
      this.ColumnShift = columnShift;
      this.LineShift = lineShift;
    }
  }
}
