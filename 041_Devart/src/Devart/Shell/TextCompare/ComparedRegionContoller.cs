/*
 * Answers questions about the editor's collapsible regions for the comparison view: which
 * collapsed region hides a given line, and which regions to expand or collapse around a line.
 * Lookups go through a cached, sorted list. That list is rebuilt when the editor returns another
 * list or the count or collapse flags change, and it drops regions hidden inside a collapsed one.
 * Expanding and collapsing work on the editor's live list instead. If the unit's editor offers no
 * collapsible regions, lookups return an empty span and the other calls do nothing.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Devart.Shell.TextCompare
{
	internal class ComparedRegionContoller
	{
		private readonly CompareUnit unit;

		/// <summary>
		/// Fingerprint of the last seen list: its count folded together with each region's collapse
		/// flag.
		/// </summary>
		private int regionsHash;
		private IList<ICollapsableRegion> regions;
		/// <summary>
		/// Replaced whenever the cache is rebuilt, so its line table is rebuilt too.
		/// </summary>
		private RList cachedSortedRegions;

		public ComparedRegionContoller(CompareUnit unit)
		{
			this.unit = unit;
		}

		public TextSpan CheckForCollapsedSpan(int startLine, int endLine)
		{
			var regions = GetCollapsableRegions();
			if (regions != null)
			{
				// Only startLine is tested. LookupStartIndex returns -1 for lines before or
				// between regions, which turns into a scan from the first region.
				int iStart = Math.Max(0, startLine < 0 ? 0 : regions.LookupStartIndex(startLine));
				for (int i = iStart; i < regions.Count; i++)
				{
					var region = regions[i];
					// Regions are sorted by top line, so no later region can contain startLine.
					if (region.Span.Top > startLine)
						break;
					if (region.IsCollapsed && Overlaps(region.Span, startLine))
					{
						return region.Span;
					}
				}
			}
			// An empty span means the line is not inside a collapsed region.
			return new TextSpan();
		}

		public void ExpandRegions(int startLine, int endLine)
		{
			var regions = GetActiveCollapsableRegions();
			if (regions == null)
				return;
			// Every collapsed region containing startLine is expanded, nested ones included.
			foreach (ICollapsableRegion region in NavigateRegions(regions, startLine, endLine, true, true))
			{
				region.IsCollapsed = false;
			}
		}

		public void CollapseRegion(int startLine, int endLine)
		{
			var regions = GetActiveCollapsableRegions();
			if (regions == null)
				return;
			ICollapsableRegion[] selectedRegions = NavigateRegions(regions, startLine, endLine, false, false);
			// The single entry is null when no expanded region contains startLine.
			if (selectedRegions[0] != null)
				selectedRegions[0].IsCollapsed = true;
		}

		/// <summary>
		/// Retrieves set of collapsable regions from the associated editor's view.
		/// </summary>
		/// <returns>The set of regions or <c>null</c> if the editor doesn't implement 
		/// <see cref="ICollapsableEditor"/>.</returns>
		IList<ICollapsableRegion> GetActiveCollapsableRegions()
		{
			ICollapsableEditor ce = this.unit.Editor as ICollapsableEditor;
			if (ce != null)
				return ce.GetCollapsableRegions();
			return null;
		}

		/// <summary>
		/// Cached sorted view of the regions, rebuilt when the editor returns another list or the
		/// count changes. Changes to collapse state also trigger a rebuild.
		/// </summary>
		RList GetCollapsableRegions()
		{
			IList<ICollapsableRegion> regions = this.GetActiveCollapsableRegions();
			int hash = regions == null ? 0 : regions.Count;
			if (regions != null)
				foreach (ICollapsableRegion r in regions)
					hash = unchecked(hash * 31 + (r.IsCollapsed ? 1 : 0));
			if (!object.ReferenceEquals(this.regions, regions) ||
				this.regionsHash != hash)
			{
				this.regions = regions;
				this.regionsHash = hash;
				this.cachedSortedRegions = new RList();
				if (regions != null && regions.Count > 0)
				{
					var activeRegions = new List<ICollapsableRegion>(regions);
					// Sorting by top ascending, then bottom descending, puts an enclosing region
					// before the regions it contains.
					activeRegions.Sort(CompareRegions);
					int topLine = -1;
					this.cachedSortedRegions = new RList();
					foreach (ICollapsableRegion region in activeRegions)
					{
						// topLine holds the bottom of the last kept collapsed region, so regions
						// ending inside it are hidden and skipped. Example: after collapsed
						// (2,10), region (3,5) is dropped and (4,12) is kept. A kept expanded
						// region resets topLine to -1.
						if (topLine < region.Span.Bottom)
						{
							this.cachedSortedRegions.Add(region);
							if (region.IsCollapsed)
								topLine = region.Span.Bottom;
							else
								topLine = -1;
						}
					}
				}
			}
			return this.cachedSortedRegions;
		}

		#region Regions comparsion

		int CompareRegions(ICollapsableRegion a, ICollapsableRegion b)
		{
			if (a.Span.Top != b.Span.Top)
			{
				return a.Span.Top.CompareTo(b.Span.Top);
			}
			// Equal tops put the taller region first.
			return b.Span.Bottom.CompareTo(a.Span.Bottom);
		}

		ICollapsableRegion[] NavigateRegions(IList<ICollapsableRegion> regions, int linePos, int endLine, bool state, bool fetchBroadest)
		{
			List<ICollapsableRegion> matches = new List<ICollapsableRegion>();
			foreach (ICollapsableRegion region in regions)
			{
				if (state == region.IsCollapsed && Overlaps(region.Span, linePos))
				{
					matches.Add(region);
				}
			}
			if (fetchBroadest)
			{
				var regionAry = matches.ToArray();
				return regionAry;
			}
			ICollapsableRegion match = null;
			foreach (ICollapsableRegion region in matches)
			{
				// With state false, the candidate is replaced unless it already lies inside the
				// new region, so among nested matches the innermost one wins.
				if (match == null || (match != region && state == IsNextTo(match.Span, region.Span)))
					match = region;
			}
			return new ICollapsableRegion[] { match };
		}

		bool Overlaps(TextSpan a, int linePos)
		{
			return linePos >= a.Top && linePos <= a.Bottom;
		}
		bool IsNextTo(TextSpan a, TextSpan b)
		{
			// True when a lies inside b without being equal to it. Top and left are compared at
			// the start, bottom and right at the end.
			return !IsEqual(a, b) && IsGreaterThan(a, b) && IsLessThan(a, b);
		}
		bool IsEqual(TextSpan a, TextSpan b)
		{
			return a.Top == b.Top && a.Left == b.Left && a.Bottom == b.Bottom && a.Right == b.Right;
		}
		bool IsGreaterThan(TextSpan a, TextSpan b)
		{
			return a.Top > b.Top || (a.Top == b.Top && a.Left >= b.Left);
		}
		bool IsLessThan(TextSpan a, TextSpan b)
		{
			return a.Bottom < b.Bottom || (a.Bottom == b.Bottom && a.Right <= b.Right);
		}

		#endregion



	}
	#region Sorted list

	class RList : List<ICollapsableRegion>
	{
		public int LookupStartIndex(int refLine)
		{
			// The line table is filled once, on the first lookup.
			if (this.lines.Count == 0)
			{
				int line = 0;
				int i = 0;
				while (i < this.Count)
				{
					int top = this[i].Span.Top;
					while (line < top)
					{
						this.lines.Insert(line, -1);
						line++;
					}
					// Entry n holds the index of the region covering line n, or -1 for lines
					// before a region's top. Example: regions (2,4) and (6,6) give -1, -1, 0, 0,
					// 0, -1, 1.
					this.lines.Insert(line, i);
					line++;
					int bottom = this[i].Span.Bottom;
					while (line <= bottom)
					{
						this.lines.Insert(line, i);
						line++;
					}
					i++;
				}
			}
			// Lines past the last region's bottom give -1.
			if (this.lines.Count <= refLine)
				return -1;
			return this.lines[refLine];
		}


		List<int> lines = new List<int>();
	}

	#endregion
}
