namespace ksqU
{
  using System;
  using System.Collections.Generic;
  using Devart.SytaTor.TextComparer;
  using Devart.Shell;

  #region class OutliningHelper

  /// <summary>
  /// The OutliningHelper class.
  /// </summary>
  internal class OutliningHelper
  {
    #region fields

    private readonly CompareUnit unit;

    private int regionCount;

    private IList<ICollapsableRegion> regions;

    private OutliningList outlinings;

    private bool[] collapsedStates;
    #endregion fields

    #region constructor

    public OutliningHelper(CompareUnit unit)
    {
      this.unit = unit;
    }

    #endregion constructor

    #region methods

    /// <summary>
    /// Returns the span of the collapsed region that holds the line, or an empty span when there is
    /// none. A negative line starts the scan at the first region.
    /// </summary>
    public TextSpan FindOutlining(int line, int col)
    {
      OutliningList outlining = this.GetOutlinings();

      if (outlining != null)
      {
        for (int i = Math.Max(0, line < 0 ? 0 : outlining.GetRegionIndex(line)); i < outlining.Count; ++i)
        {
          ICollapsableRegion region = outlining[i];
          // The regions are sorted by top, so once a region starts below the line no later region
          // can hold it.
          if (region.Span.Top > line)
          {
            break;
          }

          if (region.IsCollapsed && this.ContainsLine(region.Span, line))
          {
            return region.Span;
          }
        }
      }
      return new TextSpan();
    }

    public void Expand(int startLine, int endLine)
    {
      IList<ICollapsableRegion> regions = this.GetRegions();

      if (regions == null)
      {
        return;
      }

      foreach (ICollapsableRegion region in this.FindRegions(regions, startLine, endLine, isExpand: true, collectAll: true))
        region.IsCollapsed = false;
    }
        /// <summary>
        /// Collapses only one expanded region that holds startLine. endLine is not used when
        /// finding it.
        /// </summary>
        public void Collapse(int startLine, int endLine)
        {
            // Get collapsable regions.
            IList<ICollapsableRegion> regions = this.GetRegions();

            if (regions == null)
            {
                // Exit when the regions are not found.
                return;
            }

            // Get the specified regions.
            ICollapsableRegion[] region = this.FindRegions(regions, startLine, endLine, isExpand: false, collectAll: false);

            if (region[0] != null)
            {
                // Collapse the found region.
                region[0].IsCollapsed = true;
            }
        }
        private IList<ICollapsableRegion> GetRegions()
        {
            return (this.unit.Editor as ICollapsableEditor)?.GetCollapsableRegions();
        }

        private bool StatesChanged(IList<ICollapsableRegion> regions)
        {
            if (regions == null)
            {
                return false;
            }

            if (this.collapsedStates == null || this.collapsedStates.Length != regions.Count)
            {
                return true;
            }

            for (int i = 0; i < regions.Count; ++i)
            {
                if (this.collapsedStates[i] != regions[i].IsCollapsed)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The sorted list is rebuilt only when the editor returns a different collection or its
        /// count changes, or when the collapsed state of any region changes.
        /// </summary>
        private OutliningList GetOutlinings()
    {
      IList<ICollapsableRegion> regions = this.GetRegions();
      int count = regions == null ? 0 : regions.Count;
      if (this.regionCount != count || !object.ReferenceEquals(this.regions, regions) || this.StatesChanged(regions))
      {
        this.regions = regions;
        this.regionCount = count;
        this.collapsedStates = new bool[count];
        for (int i = 0; i < count; ++i)
        {
          this.collapsedStates[i] = regions[i].IsCollapsed;
        }
        this.outlinings = new OutliningList();

        if (count > 0)
        {
          List<ICollapsableRegion> list = new List<ICollapsableRegion>(regions);
          // Outer regions must come before the regions nested in them for the filter below to
          // work.
          list.Sort(this.CompareRegions);

          int maxBottom = -1;

          this.outlinings = new OutliningList();
          foreach (ICollapsableRegion region in list)
          {
            if (region.Span.Bottom > maxBottom)
            {
              this.outlinings.Add(region);
              // Regions nested inside a collapsed region are left out, because they lie within its
              // bottom. An expanded region resets the limit, so its children are kept.
              maxBottom = region.IsCollapsed ? region.Span.Bottom : -1;
            }
          }
        }
      }
      return this.outlinings;
    }

    /// <summary>
    /// Orders by top ascending. For the same top, the larger bottom comes first, so the outer
    /// region leads.
    /// </summary>
    private int CompareRegions(ICollapsableRegion x, ICollapsableRegion y)
    {
      if (x.Span.Top != y.Span.Top)
      {
        return x.Span.Top.CompareTo(y.Span.Top);
      }

      return y.Span.Bottom.CompareTo(x.Span.Bottom);
    }

    private ICollapsableRegion[] FindRegions(IList<ICollapsableRegion> regions, int startLine, int endLine, bool isExpand, bool collectAll)
    {
      List<ICollapsableRegion> list = new List<ICollapsableRegion>();
      foreach (ICollapsableRegion item in regions)
      {
        if (isExpand == item.IsCollapsed && this.ContainsLine(item.Span, startLine))
        {
          list.Add(item);
        }
      }

      if (collectAll)
      {
        return list.ToArray();
      }

      ICollapsableRegion minSpan = null;

      foreach (ICollapsableRegion span in list)
      {
        // When collapsing (isExpand false), the region replaces the current choice unless the
        // current choice lies inside it, which keeps the innermost region. When expanding, the
        // outermost region is kept.
        if (minSpan == null || (!object.ReferenceEquals(minSpan, span) && isExpand == this.IsInside(minSpan.Span, span.Span)))
        {
          minSpan = span;
        }
      }

      return new ICollapsableRegion[] { minSpan };
    }

    /// <summary>
    /// Checks if the current line is into outlining.
    /// </summary>
    /// <param name="span">The text span.</param>
    /// <param name="sLine">The current line.</param>
    /// <returns><c>True</c>, if the current line is into outlining, otherwise <c>False</c>.</returns>
    private bool ContainsLine(TextSpan span, int sLine)
    {
      return sLine >= span.Top && !(sLine > span.Bottom);
    }

    /// <summary>
    /// Checks if the first outlining lies inside the second outlining.
    /// </summary>
    /// <param name="span">The first span.</param>
    /// <param name="that">The second span.</param>
    /// <returns><c>True</c>, if the first outlining differs from the second one and lies inside it; otherwise, <c>False</c>.</returns>
    private bool IsInside(TextSpan span, TextSpan that)
    {
      if (this.AreEqual(span, that))
      {
        return false;
      }

      return this.StartsAfter(span, that) && this.EndsBefore(span, that);
    }

    /// <summary>
    /// Checks if two outlining regions are equal.
    /// </summary>
    /// <param name="span">The first outlining.</param>
    /// <param name="that">The second outlining.</param>
    /// <returns><c>True</c> if outlinings are equals; otherwise, <c>False</c>.</returns>
    private bool AreEqual(TextSpan span, TextSpan that)
    {
      return span.Top == that.Top && span.Left == that.Left && span.Bottom == that.Bottom && span.Right == that.Right;
    }

    /// <summary>
    /// Checks if the first outlining starts not before the second outlining.
    /// </summary>
    /// <param name="span">The first outlining.</param>
    /// <param name="that">The second outlining.</param>
    /// <returns><c>True</c>, if the first outlining starts not before the second outlining, otherwise <c>False</c>.</returns>
    private bool StartsAfter(TextSpan span, TextSpan that)
    {
      if (span.Top > that.Top)
      {
        return true;
      }

      return span.Top == that.Top && !(span.Left < that.Left);
    }

    /// <summary>
    /// Checks if the first outlining ends not after the second outlining.
    /// </summary>
    /// <param name="span">The first outlining span.</param>
    /// <param name="that">The second outlining span.</param>
    /// <returns><c>True</c>, if the first outlining ends not after the second outlining, otherwise <c>False</c>.</returns>
    private bool EndsBefore(TextSpan span, TextSpan that)
    {
      if (span.Bottom < that.Bottom)
      {
        return true;
      }

      return span.Bottom == that.Bottom && !(span.Right > that.Right);
    }

    #endregion methods
  }

  #endregion class OutliningHelper
}
