using System.Drawing;

namespace VelneNo.Editor
{
  /// <summary>
  /// The outline (folding) state of an editor (EditorHost) as it is copied from one editor to
  /// another (EditorHost.CopyStateFrom): on or off, its mode and its margin colour; and as the
  /// gutter reads it (EditorHost2.GetMarkerSettings): the regions on a line or at a point.
  /// </summary>
  internal interface HoverMarkerSettings
  {
    bool GetIsActive();

    LineStyle2 GetMode();

    Color GetMarginColor();

    LineStyle2 GetLineStyle();

    Color GetLineColor();

    bool GetEditingEnabled();

    bool HasMarkerAt(Point position);

    bool HasMarkerOnLine(int line);

    int CollectMarkersOnLine(System.Collections.IList list, int line);
  }
}
