using System.Drawing;

namespace VelneNo.Editor
{
  /// <summary>
  /// A ruler's settings as one ruler copies them from another (RulerOptions.CopyFrom): its pens,
  /// right margin, tab stops and what it shows.
  /// </summary>
  internal interface RulerBase
  {
    Pen GetLinePen();

    Pen GetDotPen();

    int GetColumnWidth();

    int[] GetTabStops();

    bool GetShowBorder();

    bool GetShowGuides();

    bool GetHideRuler();

    bool GetShowOutline();
  }
}
