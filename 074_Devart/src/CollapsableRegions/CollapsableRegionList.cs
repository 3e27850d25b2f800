/*
 * Maps each line to the index of the region covering it, or -1, building the map once on first
 * lookup.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Devart.Shell;

namespace CollapsableRegions
{
	class CollapsableRegionList : List<ICollapsableRegion>
	{
		private List<int> regionIndexByLine = new List<int>();

		[MethodImpl(MethodImplOptions.NoInlining)]
		public int GetRegionIndexAt(int line)
		{
			if (regionIndexByLine.Count == 0)
			{
				int count = 0;
				for (int i = 0; i < Count; i++)
				{
					// Lines below a region's Top map to -1; a region starting above the current
					// fill point only gets its remaining lines.
					for (; count < this[i].Span.Top; count++)
						regionIndexByLine.Insert(count, -1);

					regionIndexByLine.Insert(count, i);
					count++;
					for (; count <= this[i].Span.Bottom; count++)
						regionIndexByLine.Insert(count, i);
				}
			}
			if (regionIndexByLine.Count <= line)
				return -1;
			return regionIndexByLine[line];
		}
	}
}
