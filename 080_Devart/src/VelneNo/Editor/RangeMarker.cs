/*
 * A SyntaxSegment tied to a RangeList: changing Enabled makes the list rebuild its offset index,
 * and the shown label depends on the editor's line style.
 */
using System.Drawing;
using VelneNo.Syntax;

namespace VelneNo.Editor
{
  internal class RangeMarker : SyntaxSegment
  {
    private RangeList owner;

    public RangeMarker(RangeList owner, Point start, Point end, int column, string label)
      : base(start, end, column, label)
    {
      this.owner = owner;
    }

    public RangeMarker(RangeList owner, Point start, Point end, int column, string label, bool enabled)
      : base(start, end, column, label, enabled)
    {
      this.owner = owner;
    }

    public override bool Enabled
    {
      get
      {
        return base.Enabled;
      }
      set
      {
        if (base.Enabled == value)
          return;
        base.Enabled = value;
        if (this.owner == null)
          return;
        this.owner.Rebuild(this, true);
      }
    }

    public override string DisplayText
    {
      get
      {
        // With no owner, or with flag d set, the label shows; otherwise the empty text makes
        // Rebuild subtract no length for this marker.
        if (this.owner == null || (this.owner.Editor.GetLineStyle() & LineStyle2.d) != 0)
          return this.Label;
        else
          return string.Empty;
      }
    }
  }
}
