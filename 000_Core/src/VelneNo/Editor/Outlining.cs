using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using VelneNo.Syntax;

namespace VelneNo.Editor
{
  /// <summary>
  /// The edit control's outlining under its property API, over the outline markers of the
  /// owner's display lines (080's TextEditor): a marker with Enabled false is collapsed.
  /// 077's CustomOutlining derives from it.
  /// </summary>
  internal class Outlining : IOutlining
  {
    private readonly ISyntaxEdit owner;

    public Outlining(ISyntaxEdit owner)
    {
      this.owner = owner;
    }

    public ISyntaxEdit Owner
    {
      get { return owner; }
    }

    /// <summary>The display lines that hold the outline markers.</summary>
    protected TextEditor Lines
    {
      get { return owner.DisplayLines; }
    }

    public bool AllowOutlining
    {
      get { return Lines != null && Lines.GetEditingEnabled(); }
      set { if (Lines != null) Lines.SetEditingEnabled(value); }
    }

    public OutlineOptions OutlineOptions
    {
      get { return Lines != null ? (OutlineOptions)(int)Lines.GetLineStyle() : OutlineOptions.None; }
      set { if (Lines != null) Lines.SetLineStyle((LineStyle2)(int)value); }
    }

    /// <summary>The colour of the outline lines and buttons (the gutter's fold line colour).</summary>
    public Color OutlineColor
    {
      get
      {
        EditorHost2 host = owner as EditorHost2;
        return host != null ? host.GetGutter().FoldLineColor() : Color.Empty;
      }
      set
      {
        EditorHost2 host = owner as EditorHost2;
        if (host != null)
          host.GetGutter().FoldLineColor(value);
      }
    }

    /// <summary>The number of collapsed ranges.</summary>
    public int CollapsedCount
    {
      get
      {
        int count = 0;
        foreach (IMarker marker in CollectMarkers())
        {
          if (!marker.Enabled)
            count++;
        }
        return count;
      }
    }

    /// <summary>True when a collapsed range starts on the line.</summary>
    public bool IsCollapsed(int line)
    {
      return Lines != null && Lines.IsMarkerUnsetOnLine(line);
    }

    /// <summary>False when the line lies inside a collapsed range (below its first line).</summary>
    public bool IsVisible(int line)
    {
      foreach (IMarker marker in CollectMarkers())
      {
        if (!marker.Enabled && marker.bt().Y < line && line <= marker.bv().Y)
          return false;
      }
      return true;
    }

    public virtual void Collapse(int line)
    {
      if (Lines != null)
        Lines.DisableMarkersOnLine(line);
    }

    public virtual void Expand(int line)
    {
      if (Lines != null)
        Lines.EnableMarkersOnLine(line);
    }

    /// <summary>Collapses the range at the caret, or expands it when it is collapsed.</summary>
    public virtual void ToggleOutlining()
    {
      IOutlineRange range = GetOutlineRange(owner.Position);
      if (range != null)
        range.Visible = !range.Visible;
    }

    public virtual void FullCollapse()
    {
      if (Lines != null)
        Lines.DisableAllMarkers();
    }

    public virtual void FullCollapse(IList<IRange> ranges)
    {
      if (Lines != null && ranges != null)
        Lines.DisableMarkers(new ArrayList((ICollection)ranges));
    }

    public virtual void FullExpand()
    {
      if (Lines != null)
        Lines.EnableAllMarkers();
    }

    public virtual void FullExpand(IList<IRange> ranges)
    {
      if (Lines != null && ranges != null)
        Lines.EnableMarkers(new ArrayList((ICollection)ranges));
    }

    /// <summary>Fills <paramref name="ranges"/> with the outline ranges; answers their number.</summary>
    public int GetOutlineRanges(IList<IRange> ranges)
    {
      ranges.Clear();
      foreach (IMarker marker in CollectMarkers())
        ranges.Add(marker);
      return ranges.Count;
    }

    public IOutlineRange GetOutlineRange(int line)
    {
      return Lines != null ? Lines.FindMarkerOnLine(line) : null;
    }

    public IOutlineRange GetOutlineRange(Point position)
    {
      return Lines != null ? Lines.FindMarkerAt(position) : null;
    }

    /// <summary>Replaces the outline ranges (each an outline marker, as the lexers make them).</summary>
    public virtual void SetOutlineRanges(IList<IRange> ranges)
    {
      SetOutlineRanges(ranges, false);
    }

    /// <summary>With <paramref name="preserveVisible"/>, a range keeps the state of the one it replaces.</summary>
    public virtual void SetOutlineRanges(IList<IRange> ranges, bool preserveVisible)
    {
      if (Lines != null)
        Lines.CloneMarkersKeepState(ranges != null ? new ArrayList((ICollection)ranges) : new ArrayList(), preserveVisible);
    }

    private ArrayList CollectMarkers()
    {
      ArrayList list = new ArrayList();
      if (Lines != null)
        Lines.CollectMarkers(list);
      return list;
    }
  }
}
