using System.Collections;
using System.Drawing;

namespace VelneNo.Editor
{
  /// <summary>
  /// EditorHost's state under the names the gutter reads it by (HoverMarkerSettings): the mode,
  /// the line colour (its margin colour), whether regions are on, and the regions on a line or
  /// at a point, taken from the display lines as its other members are.
  /// </summary>
  internal partial class EditorHost
  {
    public LineStyle2 GetLineStyle()
    {
      return GetMode();
    }

    public Color GetLineColor()
    {
      return GetMarginColor();
    }

    public bool GetEditingEnabled()
    {
      return GetIsActive();
    }

    public bool HasMarkerAt(Point position)
    {
      return textEditor != null && textEditor.HasMarkerAt(position);
    }

    public bool HasMarkerOnLine(int line)
    {
      return textEditor != null && textEditor.HasMarkerOnLine(line);
    }

    public int CollectMarkersOnLine(IList list, int line)
    {
      return IndexOfItem(list, line);
    }
  }
}
