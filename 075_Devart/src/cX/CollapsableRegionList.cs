/*
 * Lazily maps each line number to the index of the region covering it, using -1 for lines outside
 * every region. The map is built only while it is empty, so it reflects the regions present at the
 * first lookup.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Devart.Shell;

namespace cX
{
	/// <summary>
	/// For internal use only.
	/// </summary>
	class CollapsableRegionList : List<ICollapsableRegion>
	{
		List<int> regionIndexes = new List<int>();

		[MethodImpl(MethodImplOptions.NoInlining)]
		public int GetRegionIndex(int i)
		{
			if (regionIndexes.Count == 0)
			{
				int cnt = 0;
				for (int j = 0; j < Count; j++)
				{
					while (cnt < this[j].Span.Top)
					{
						regionIndexes.Insert(cnt, -1);
						cnt++;
					}
					regionIndexes.Insert(cnt, j);
					cnt++;
					for (; cnt <= this[j].Span.Bottom; cnt++)
						regionIndexes.Insert(cnt, j);
				}
			}
			if (regionIndexes.Count <= i)
				return -1;
			return regionIndexes[i];
		}
	}
}
