using System.Collections.Generic;
using System.Drawing;

namespace VelneNo.Editor
{
  /// <summary>The edit control's outlining (collapsible ranges) under its property API (077: edit.Outlining).</summary>
  internal interface IOutlining
  {
    bool AllowOutlining { get; set; }

    OutlineOptions OutlineOptions { get; set; }

    Color OutlineColor { get; set; }

    int CollapsedCount { get; }

    bool IsCollapsed(int line);

    bool IsVisible(int line);

    void Collapse(int line);

    void Expand(int line);

    void ToggleOutlining();

    void FullCollapse();

    void FullCollapse(IList<IRange> ranges);

    void FullExpand();

    void FullExpand(IList<IRange> ranges);

    int GetOutlineRanges(IList<IRange> ranges);

    IOutlineRange GetOutlineRange(int line);

    IOutlineRange GetOutlineRange(Point position);

    void SetOutlineRanges(IList<IRange> ranges);

    void SetOutlineRanges(IList<IRange> ranges, bool preserveVisible);
  }
}
