/*
 * Tracks the collapsible regions of a compare unit's editor, when the editor implements
 * ICollapsableEditor, to find the collapsed region hiding a line and to expand or collapse regions
 * at a line. GetVisibleRegions caches the regions sorted by position, leaving out those inside a
 * collapsed region. It rebuilds the cache when the region list instance, its count or any collapse
 * state differs from the snapshot taken the last time. RegionList maps lines to indexes in that
 * cache, so GetCollapsedSpan can start its scan near the line.
 */
using System;
using System.Collections.Generic;
using Devart.Shell;

namespace Devart.SytaTor.TextComparer
{
    internal class CollapsedRegionsHelper
    {
        private readonly CompareUnit unit;

        /// <summary>
        /// Snapshot of the region list instance, its count and each region's collapse state,
        /// compared on every GetVisibleRegions call.
        /// </summary>
        private int regionsCount;

        private IList<ICollapsableRegion> regions;

        private RegionList visibleRegions;

        private readonly List<bool> collapsedStates = new List<bool>();

        public CollapsedRegionsHelper(CompareUnit unit)
        {
            this.unit = unit;
        }

        public TextSpan GetCollapsedSpan(int line, int column)
        {
            RegionList regionList = this.GetVisibleRegions();
            if (regionList != null)
            {
                // Starts at the mapped region index, or at 0 when the line is negative or unmapped
                // (-1), and scans while regions start no later than the line; a default TextSpan
                // means that no collapsed region covers the line.
                for (int i = Math.Max(0, (line < 0) ? 0 : regionList.GetRegionIndex(line)); i < regionList.Count; i++)
                {
                    ICollapsableRegion collapsableRegion = regionList[i];
                    if (collapsableRegion.Span.Top > line)
                    {
                        break;
                    }
                    
                    if (collapsableRegion.IsCollapsed && 
                        this.ContainsLine(collapsableRegion.Span, line))
                    {
                        return collapsableRegion.Span;
                    }
                }
            }

            return new TextSpan();
        }

        public void ExpandRegions(int line, int column)
        {
            IList<ICollapsableRegion> list = this.GetRegions();
            if (list == null)
            {
                return;
            }

            // Every collapsed region whose lines include the line is expanded, nested ones
            // included.
            foreach (ICollapsableRegion item in this.FindRegions(list, line, column, collapsed: true))
            {
                item.IsCollapsed = false;
            }
        }

        public void CollapseRegion(int line, int column)
        {
            IList<ICollapsableRegion> list = this.GetRegions();
            if (list == null)
            {
                return;
            }

            // Picks one expanded region containing the line; array[0] is null when there is none.
            ICollapsableRegion[] array = this.FindRegions(list, line, column, collapsed: false, all: false);
            if (array[0] != null)
            {
                array[0].IsCollapsed = true;
            }
        }

        private IList<ICollapsableRegion> GetRegions()
        {
            return (this.unit.Editor as ICollapsableEditor)?.GetCollapsableRegions();
        }

        private RegionList GetVisibleRegions()
        {
            IList<ICollapsableRegion> list = this.GetRegions();
            int count = ((list != null) ? list.Count : 0);
            // The cache is rebuilt when the region list object, its count or the collapse state
            // of a region changes.
            if (this.regions != list || this.regionsCount != count || this.CollapseStatesChanged(list))
            {
                this.regions = list;
                this.regionsCount = count;
                this.collapsedStates.Clear();
                if (list != null)
                {
                    foreach (ICollapsableRegion item in list)
                    {
                        this.collapsedStates.Add(item.IsCollapsed);
                    }
                }
                this.visibleRegions = new RegionList();
                if (count > 0)
                {
                    List<ICollapsableRegion> sortedRegions = new List<ICollapsableRegion>(list);
                    // Sorted by top line, with the outer of two regions sharing a top coming
                    // first, so a collapsed region comes before the regions it encloses.
                    sortedRegions.Sort(this.CompareRegions);
                    int collapsedBottom = -1;
                    this.visibleRegions = new RegionList();
                    foreach (ICollapsableRegion region in sortedRegions)
                    {
                        // Regions ending within the last added collapsed region are hidden by it
                        // and skipped; for example, A 1..10 collapsed, B 2..5 and C 12..15 keep A
                        // and C.
                        if (collapsedBottom >= region.Span.Bottom)
                        {
                            continue;
                        }

                        this.visibleRegions.Add(region);
                        if (region.IsCollapsed)
                        {
                            collapsedBottom = region.Span.Bottom;
                        }
                        else
                        {
                            // An expanded region resets the bound, so regions after it are kept
                            // unless a later collapsed region hides them.
                            collapsedBottom = -1;
                        }
                    }
                }
            }

            return this.visibleRegions;
        }

        private bool CollapseStatesChanged(IList<ICollapsableRegion> list)
        {
            if (list == null)
            {
                return false;
            }

            for (int i = 0; i < list.Count; i++)
            {
                // Compares the states index by index; a list longer than the snapshot counts as
                // changed.
                if (i >= this.collapsedStates.Count || this.collapsedStates[i] != list[i].IsCollapsed)
                {
                    return true;
                }
            }

            return false;
        }

        private int CompareRegions(ICollapsableRegion first, ICollapsableRegion second)
        {
            if (first.Span.Top != second.Span.Top)
            {
                return first.Span.Top.CompareTo(second.Span.Top);
            }

            // The reversed comparison puts the larger bottom first.
            return second.Span.Bottom.CompareTo(first.Span.Bottom);
        }

        private ICollapsableRegion[] FindRegions(IList<ICollapsableRegion> regionList, int line, int column, bool collapsed, bool all = true)
        {
            List<ICollapsableRegion> list = new List<ICollapsableRegion>();
            foreach (ICollapsableRegion item in regionList)
            {
                if (collapsed == item.IsCollapsed && this.ContainsLine(item.Span, line))
                {
                    list.Add(item);
                }
            }

            if (all)
            {
                return list.ToArray();
            }
            
            ICollapsableRegion collapsableRegion = null;
            foreach (ICollapsableRegion item2 in list)
            {
                if (collapsableRegion == null || 
                    (collapsableRegion != item2 && collapsed == 
                        this.IsNestedIn(collapsableRegion.Span, item2.Span)))
                {
                    collapsableRegion = item2;
                }
            }

            return new ICollapsableRegion[1] { collapsableRegion };
        }

        private bool ContainsLine(TextSpan span, int line)
        {
            // Both the Top and the Bottom line count as inside.
            if (line >= span.Top)
            {
                return line <= span.Bottom;
            }
            
            return false;
        }

        private bool IsNestedIn(TextSpan inner, TextSpan outer)
        {
            // Nesting is strict: equal spans are not nested, and start and end are compared as
            // (line, column) positions.
            if (!this.SpansEqual(inner, outer) && this.StartsWithin(inner, outer))
            {
                return this.EndsWithin(inner, outer);
            }
            
            return false;
        }

        private bool SpansEqual(TextSpan first, TextSpan second)
        {
            if (first.Top == second.Top && first.Left == second.Left && 
                first.Bottom == second.Bottom)
            {
                return first.Right == second.Right;
            }
            
            return false;
        }

        private bool StartsWithin(TextSpan inner, TextSpan outer)
        {
            // inner starts within outer when it starts on a later line, or on the same line at or
            // after outer's column.
            if (inner.Top <= outer.Top)
            {
                if (inner.Top == outer.Top)
                {
                    return inner.Left >= outer.Left;
                }
                
                return false;
            }
            
            return true;
        }

        private bool EndsWithin(TextSpan inner, TextSpan outer)
        {
            // Mirror of StartsWithin for the end position.
            if (inner.Bottom >= outer.Bottom)
            {
                if (inner.Bottom == outer.Bottom)
                {
                    return inner.Right <= outer.Right;
                }
                
                return false;
            }
            
            return true;
        }
    }
    /// <summary>
    /// Visible-region list with a line-to-region-index table that is built on first use.
    /// </summary>
    internal class RegionList : List<ICollapsableRegion>
    {
        public int GetRegionIndex(int line)
        {
            // The table is built once and kept, since a new RegionList replaces this one whenever
            // the cache is rebuilt. Each line from the current position gets -1 up to the next
            // region's top, then that region's index through its bottom; for example, regions 2..4
            // and 7..8 give -1,-1,0,0,0,-1,-1,1,1.
            if (this.lineIndexes.Count == 0)
            {
                int currentLine = 0;
                int regionIndex = 0;
                while (regionIndex < this.Count)
                {
                    while (currentLine < this[regionIndex].Span.Top)
                    {
                        // Here currentLine equals the table's length, so Insert appends.
                        this.lineIndexes.Insert(currentLine, -1);
                        currentLine++;
                    }
                    
                    this.lineIndexes.Insert(currentLine, regionIndex);
                    currentLine++;
                    // Bottom itself is written here, so the next region or gap starts at the
                    // line after the region's bottom line.
                    while (currentLine <= this[regionIndex].Span.Bottom)
                    {
                        this.lineIndexes.Insert(currentLine, regionIndex);
                        currentLine++;
                    }
                    
                    regionIndex++;
                }
            }

            // Lines past the table give -1, and with no regions this holds for every line.
            if (this.lineIndexes.Count <= line)
            {
                return -1;
            }

            return this.lineIndexes[line];
        }
        private List<int> lineIndexes = new List<int>();
    }
}
