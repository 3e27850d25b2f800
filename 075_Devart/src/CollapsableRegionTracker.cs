/*
 * Tracks the collapsed state of an editor's collapsable regions for one compare unit, by row.
 * Regions are read live from the editor only when it implements ICollapsableEditor; otherwise
 * every method does nothing or returns an empty span. GetConflictedBlocks keeps a sorted, filtered
 * copy of the regions and rebuilds it only when the editor's list or any collapsed flag changes.
 * FindCollapsedRegion searches that copy, while ExpandRegions and CollapseAt act on the live list.
 * Columns are accepted, but rows alone decide which regions match.
 */
using System;
using System.Collections.Generic;
using Devart.Shell;
using Devart.Shell.TextCompare;

/// <summary>
/// Provides methods to work with collapsable regions of an editor.
/// </summary>
internal class CollapsableRegionTracker
{
	private readonly CompareUnit unit;
	/// <summary>
	/// Count of the source list at the last rebuild; together with cacheSource and cacheCollapsed
	/// it decides whether the cached list is still current.
	/// </summary>
	private int cacheVersion;
	private IList<ICollapsableRegion> cacheSource;
	private CollapsableRegionList conflictedBlocks;
	private readonly List<bool> cacheCollapsed = new List<bool>();

	/// <summary>
	/// Initializes a new instance of <see cref="CollapsableRegionTracker"/> and assigns compare unit.
	/// </summary>
	/// <param name="unit">Compare unit that containe compared editor and host panel.</param>
	public CollapsableRegionTracker(CompareUnit unit)
	{
		this.unit = unit;
	}

	/// <summary>
	/// Determinates the collapsed range into editor that containe the specified row.
	/// </summary>
	public TextSpan FindCollapsedRegion(int row, int column)
	{
		var list = this.GetConflictedBlocks();
		if (list != null)
		{
			// GetRegionIndex gives the starting point of the scan, and a negative row starts from
			// 0. Because the list is sorted by Top, the scan can stop at the first block that
			// starts below the row.
			for (int i = Math.Max(0, row < 0 ? 0 : list.GetRegionIndex(row)); i < list.Count; i++)
			{
				var block = list[i];
				if (block.Span.Top > row)
					break;
				if (block.IsCollapsed && IsBlockOnPositon(block.Span, row))
					return block.Span;
			}
		}
		return new TextSpan();
	}

	/// <summary>
	/// Expands collapsed range by specified position.
	/// </summary>
	public void ExpandRegions(int row, int column)
	{
		var cache = this.FindRegions();
		if (cache == null)
			return;
		// Expands every collapsed region covering the row, nested ones included, not only the
		// innermost.
		var blocks = FindRegions(cache, row, column, true, true);
		foreach (var block in blocks)
		{
			block.IsCollapsed = false;
		}
	}

	/// <summary>
	/// Collapses expanded range by specified position.
	/// </summary>
	public void CollapseAt(int row, int column)
	{
		var cache = this.FindRegions();
		if (cache == null)
			return;
		// With getAll false the array always has exactly one element, which is null when no
		// expanded region covers the row.
		var block = FindRegions(cache, row, column, false, false)[0];
		if (block != null)
			block.IsCollapsed = true;
	}

	private IList<ICollapsableRegion> FindRegions()
	{
		var service = unit.Editor as ICollapsableEditor;
		if (service != null)
			return service.GetCollapsableRegions();
		return null;
	}

	/// <summary>
	/// Rebuilds when the source list reference, its count or a region's collapsed state changes.
	/// </summary>
	private CollapsableRegionList GetConflictedBlocks()
	{
		IList<ICollapsableRegion> source = FindRegions();
		int count = source == null ? 0 : source.Count;
		if (!ReferenceEquals(cacheSource, source) || cacheVersion != count || CollapsedChanged(source))
		{
			this.cacheSource = source;
			this.cacheVersion = count;
			cacheCollapsed.Clear();
			for (int i = 0; i < count; i++)
				cacheCollapsed.Add(source[i].IsCollapsed);
			conflictedBlocks = new CollapsableRegionList();
			if (count > 0)
			{
				var list = new List<ICollapsableRegion>(source);
				list.Sort(CompareFunctor);
				// Keeps only regions not hidden by a collapsed one added before: lastBottom holds
				// the bottom of the last added collapsed region, or -1 after an expanded one. For
				// A(0-10, collapsed), B(2-5) and C(8-12) in sorted order, A is added, B is skipped
				// because 10 is not below 5, and C is added.
				int lastBottom = -1;
				this.conflictedBlocks = new CollapsableRegionList();
				foreach (var item in list)
				{
					if (lastBottom < item.Span.Bottom)
					{
						conflictedBlocks.Add(item);
						if (item.IsCollapsed)
							lastBottom = item.Span.Bottom;
						else
							lastBottom = -1;
					}
				}
			}
		}
		return conflictedBlocks;
	}

	private bool CollapsedChanged(IList<ICollapsableRegion> source)
	{
		for (int i = 0; source != null && i < source.Count; i++)
			if (i >= cacheCollapsed.Count || cacheCollapsed[i] != source[i].IsCollapsed)
				return true;
		return false;
	}

	private int CompareFunctor(ICollapsableRegion x, ICollapsableRegion y)
	{
		// Orders by Top ascending, then by Bottom descending, so an enclosing region comes before
		// regions that start on the same row.
		if (x.Span.Top != y.Span.Top)
			return x.Span.Top.CompareTo(y.Span.Top);
		return y.Span.Bottom.CompareTo(x.Span.Bottom);
	}

	private ICollapsableRegion[] FindRegions(IList<ICollapsableRegion> container, int row, int column, bool isCollapsed, bool getAll)
	{
		var regions = new List<ICollapsableRegion>();
		foreach (var item in container)
		{
			if (isCollapsed == item.IsCollapsed && IsBlockOnPositon(item.Span, row))
			{
				regions.Add(item);
			}
		}
		if (getAll)
			return regions.ToArray();
		ICollapsableRegion last = null;
		foreach (var item in regions)
		{
			if (last == null || (!ReferenceEquals(last, item) && isCollapsed == IsBlockInside(last.Span, item.Span)))
			{
				last = item;
			}
		}
		return new ICollapsableRegion[] { last };
	}
	
	private bool IsBlockOnPositon(TextSpan span, int row)
	{
		return row >= span.Top && row <= span.Bottom;
	}

	private bool IsBlockInside(TextSpan where, TextSpan what)
	{
		// True when where lies within what on all four edges and the two spans differ.
		return !Equals(where, what)
			&& IsBlockGreater(where.Top, what.Top, where.Left, what.Left)
			&& IsBlockLess(where.Bottom, what.Bottom, where.Right, what.Right);
	}

	private bool Equals(TextSpan a, TextSpan b)
	{
		return a.Top == b.Top && a.Left == b.Left && a.Bottom == b.Bottom && a.Right == b.Right;
	}

	private bool IsBlockGreater(int aTop, int bTop, int aLeft, int bLeft)
	{
		return aTop > bTop || (aTop == bTop && aLeft >= bLeft);
	}

	private bool IsBlockLess(int aBottom, int bBottom, int aRight, int bRight)
	{
		return (aBottom < bBottom || (aBottom == bBottom && aRight <= bRight));
	}
}
