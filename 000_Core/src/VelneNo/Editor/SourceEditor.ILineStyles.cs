using System.Collections.Generic;
using VelneNo.Common;
using VelneNo.Editor.TextSource;

namespace VelneNo.Editor
{
  /// <summary>
  /// SourceEditor (080) as the list of line styles set over its ranges (ITextSource.LineStyles):
  /// each entry names a style of the edit's list by index, with a range and a priority; the lines
  /// a style covers are redrawn when it is set or taken off.
  /// </summary>
  internal partial class SourceEditor
  {
    private readonly List<VelneNo.Editor.TextSource.ILineStyle> rangeLineStyles = new List<VelneNo.Editor.TextSource.ILineStyle>();

    ILineStyles ITextSource.LineStyles
    {
      get { return this; }
    }

    int ILineStyles.Count
    {
      get { return rangeLineStyles.Count; }
    }

    VelneNo.Editor.TextSource.ILineStyle ILineStyles.this[int index]
    {
      get { return rangeLineStyles[index]; }
    }

    VelneNo.Editor.TextSource.ILineStyle ILineStyles.SetLineStyle(Range range, int priority, int styleIndex)
    {
      RangeLineStyle lineStyle = new RangeLineStyle(range, priority, styleIndex);
      rangeLineStyles.Add(lineStyle);
      MarkLinesDirty(range.Start.Y, range.End.Y);
      return lineStyle;
    }

    int ILineStyles.IndexOf(VelneNo.Editor.TextSource.ILineStyle lineStyle)
    {
      return rangeLineStyles.IndexOf(lineStyle);
    }

    void ILineStyles.RemoveAt(int index)
    {
      RangeLineStyle lineStyle = (RangeLineStyle)rangeLineStyles[index];
      rangeLineStyles.RemoveAt(index);
      MarkLinesDirty(lineStyle.Range.Start.Y, lineStyle.Range.End.Y);
    }

    void ILineStyles.RemoveLineStyle(int line)
    {
      for (int i = rangeLineStyles.Count - 1; i >= 0; i--)
      {
        if (rangeLineStyles[i].Line == line)
        {
          ((ILineStyles)this).RemoveAt(i);
          return;
        }
      }
    }

    /// <summary>A style of the edit's list over a range of this source.</summary>
    private class RangeLineStyle : VelneNo.Editor.TextSource.ILineStyle
    {
      private readonly Range range;
      private readonly int priority;
      private readonly int styleIndex;

      public RangeLineStyle(Range range, int priority, int styleIndex)
      {
        this.range = range;
        this.priority = priority;
        this.styleIndex = styleIndex;
      }

      public int Line
      {
        get { return range.Start.Y; }
      }

      public Range Range
      {
        get { return range; }
      }

      public int Priority
      {
        get { return priority; }
      }

      public int StyleIndex
      {
        get { return styleIndex; }
      }
    }
  }
}
