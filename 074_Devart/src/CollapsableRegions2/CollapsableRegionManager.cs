/*
 * Finds, expands and collapses the regions exposed by the compare unit's editor, working by row
 * only. Regions come fresh from the editor on each call, and only when it implements
 * ICollapsableEditor; otherwise the expand and collapse methods do nothing and the lookup returns
 * an empty span. Lookups of collapsed spans go through a cached list sorted by top row, from which
 * regions hidden inside a collapsed outer region are dropped; the cache is rebuilt whenever the
 * editor's list no longer matches the snapshot.
 */
using System;
using System.Collections.Generic;
using Devart.Shell;
using Devart.Shell.TextCompare;
using CollapsableRegions;

namespace CollapsableRegions2
{
	internal class CollapsableRegionManager
    {
        private readonly CompareUnit compareUnit;
        int cachedRegionsCount;
        /// <summary>
        /// Snapshot of the editor list, its count and each region's IsCollapsed value, checked on
        /// every lookup to decide whether minimalCoveringRegions is stale.
        /// </summary>
        IList<ICollapsableRegion> cachedRegions;
        /// <summary>
        /// Stays null until the editor first returns a non-null list, because a null list matches
        /// the initial empty snapshot and never triggers a rebuild.
        /// </summary>
        CollapsableRegionList minimalCoveringRegions;
        readonly List<bool> cachedCollapsedStates = new List<bool>();

		public CollapsableRegionManager(CompareUnit compareUnit)
		{
            this.compareUnit = compareUnit;
        }

        /// <summary>
        /// Walks the filtered list from the index GetRegionIndexAt gives for row, clamped to 0 and
        /// taken as 0 for a negative row, and returns the span of the first collapsed region whose
        /// rows include row.
        /// </summary>
        public TextSpan FindCollapsedRegionSpan(int row, int column)
        {
            CollapsableRegionList regions = getMinimalCoveringRegions();
            if (regions != null)
            {
                int startIndex = Math.Max(0, row < 0 ? 0 : regions.GetRegionIndexAt(row));
                for (int i = startIndex; i < regions.Count; i++)
                {
                    ICollapsableRegion region = regions[i];
                    // The list is ordered by Top, so once a region starts below row, no later
                    // region can contain it.
                    if (region.Span.Top > row)
                        break;
                    else if (region.IsCollapsed && LineContainsIn(region.Span, row))
                        return region.Span;
                }
            }

            return new TextSpan();
        }

        /// <summary>
        /// Expands every collapsed region whose Top..Bottom range holds row, outer and nested
        /// alike, taken from the editor's full list rather than the cached one.
        /// </summary>
        public void ExpandRegions(int row, int column)
        {
            IList<ICollapsableRegion> regions = extractRegions();
            if (regions == null)
                return;

            foreach (ICollapsableRegion region in FindAllRegions(regions, row, column, true, true))
                region.IsCollapsed = false;
        }

        /// <summary>
        /// Collapses only one region: the innermost expanded region containing row.
        /// </summary>
        public void CollapseRegions(int row, int column)
        {
            IList<ICollapsableRegion> regions = extractRegions();
            if (regions == null)
                return;

            ICollapsableRegion[] collapsedRegions = FindAllRegions(regions, row, column, false, false);
            // The array always has one element, and it is null when no expanded region contains
            // row.
            if (collapsedRegions[0] != null)
                collapsedRegions[0].IsCollapsed = true;
        }

        private IList<ICollapsableRegion> extractRegions()
        {
            ICollapsableEditor editor = this.compareUnit.Editor as ICollapsableEditor;
            if (editor != null)
                return editor.GetCollapsableRegions();

            return null;
        }

        /// <summary>
        /// Rebuilt when the editor returns a different list, the count changes or a region is
        /// collapsed or expanded.
        /// </summary>
        CollapsableRegionList getMinimalCoveringRegions()
        {
            IList<ICollapsableRegion> regions = extractRegions();
            int regionsCount = regions == null ? 0 : regions.Count;
            if (!Object.ReferenceEquals(cachedRegions, regions) || cachedRegionsCount != regionsCount || collapsedStatesChanged(regions))
            {
                cachedRegions = regions;
                cachedRegionsCount = regionsCount;
                cachedCollapsedStates.Clear();
                for (int i = 0; i < regionsCount; i++)
                    cachedCollapsedStates.Add(regions[i].IsCollapsed);
                minimalCoveringRegions = new CollapsableRegionList();

                if (regionsCount > 0)
                {
                    List<ICollapsableRegion> sortedRegions = new List<ICollapsableRegion>(regions);
                    // On equal Top the longer region comes first, so an outer region is seen
                    // before the regions nested in it.
                    sortedRegions.Sort(comapreRegionSpans);

                    // currentBottom is the bottom row of the last collapsed region kept, or -1
                    // after an expanded one, and a region ending on or above it is dropped.
                    // Example: with A 0..10 expanded and B 2..5 collapsed, B is kept, C 3..4 is
                    // skipped and D 6..8 is kept.
                    int currentBottom = -1;
                    minimalCoveringRegions = new CollapsableRegionList();
                    foreach (ICollapsableRegion region in sortedRegions)
                    {
                        if (currentBottom < region.Span.Bottom)
                        {
                            minimalCoveringRegions.Add(region);
                            if (region.IsCollapsed)
                                currentBottom = region.Span.Bottom;
                            else
                                currentBottom = -1;
                        }
                    }
                }
            }
            return minimalCoveringRegions;
        }

        /// <summary>
        /// A list longer than the snapshot counts as changed; a null list never does.
        /// </summary>
        private bool collapsedStatesChanged(IList<ICollapsableRegion> regions)
        {
            for (int i = 0; regions != null && i < regions.Count; i++)
            {
                if (i >= cachedCollapsedStates.Count || cachedCollapsedStates[i] != regions[i].IsCollapsed)
                    return true;
            }
            return false;
        }

        private int comapreRegionSpans(ICollapsableRegion a, ICollapsableRegion b)
        {
            if (a.Span.Top != b.Span.Top)
                return a.Span.Top.CompareTo(b.Span.Top);
            return b.Span.Bottom.CompareTo(a.Span.Bottom);
        }

        /// <summary>
        /// Gathers the regions whose IsCollapsed equals findCollapsed and whose rows hold row. With
        /// findAll it returns all of them; otherwise it returns a one-element array with a single
        /// pick, or null if nothing matched.
        /// </summary>
        private ICollapsableRegion[] FindAllRegions(IList<ICollapsableRegion> collapsableRegions, int row, int column, bool findCollapsed, bool findAll)
        {
            List<ICollapsableRegion> foundRegions = new List<ICollapsableRegion>();
            foreach (ICollapsableRegion region in collapsableRegions)
            {
                if (findCollapsed == region.IsCollapsed && LineContainsIn(region.Span, row))
                    foundRegions.Add(region);
            }

            if (findAll)
                return foundRegions.ToArray();

            ICollapsableRegion foundRegion = null;
            foreach (ICollapsableRegion region in foundRegions)
            {
                // For findCollapsed false, a later match replaces the pick unless the pick lies
                // inside it, giving the innermost region: with A 0..10 then B 2..5 at row 3, A is
                // not inside B, so B wins. For true, the pick is replaced only when it lies inside
                // the match, giving the outermost.
                if (foundRegion == null || (!Object.ReferenceEquals(foundRegion, region) && findCollapsed == RegionAInsideRegionB(foundRegion.Span, region.Span)))
                    foundRegion = region;
            }

            return new ICollapsableRegion[] { foundRegion };
        }

        private bool LineContainsIn(TextSpan a, int row)
        {
            return row >= a.Top && row <= a.Bottom;
        }

        /// <summary>
        /// True when the spans differ in some coordinate and a lies within b, comparing starts by
        /// Top then Left and ends by Bottom then Right; identical spans give false.
        /// </summary>
        private bool RegionAInsideRegionB(TextSpan a, TextSpan b)
        {
            return ToRegionEqualsAnyOtherPoint(a, b) && IsRegionInside(a, b) && IsRegionEndInside(a, b);
        }

        private bool ToRegionEqualsAnyOtherPoint(TextSpan a, TextSpan b)
        {
            return a.Top != b.Top || a.Left != b.Left || a.Bottom != b.Bottom || a.Right != b.Right;
        }

        private bool IsRegionInside(TextSpan a, TextSpan b)
        {
            return a.Top > b.Top || (a.Top == b.Top && a.Left >= b.Left);
        }

        private bool IsRegionEndInside(TextSpan a, TextSpan b)
        {
            return a.Bottom < b.Bottom || (a.Bottom == b.Bottom && a.Right <= b.Right);
        }
    }
}
