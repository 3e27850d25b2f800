using System;
using System.Collections.Generic;
using Devart.Shell;
using Devart.Shell.Compare;

internal class CollapsableRegionList : List<ICollapsableRegion>
{
	/// <summary>
	/// Maps a document line to the index of the region that contains it, or -1 when no region does.
	/// </summary>
	public int GetRegionIndex(int docLine)
	{
		// to speed up MapLine
		if (this.mapLines.Count == 0)
		{
			for (int j = 0, i = 0; i < base.Count; i++)
			{
				while (j < base[i].Span.Top)
				{
					mapLines.Insert(j, -1);
					j++;
				}
				// first line - open line
				mapLines.Insert(j, i);
				j++;

				// Lines up to and including Span.Bottom belong to the region.
				for (; j <= base[i].Span.Bottom; j++)
				{
					mapLines.Insert(j, i);
				}

			}
		}
		if (mapLines.Count > docLine)
			return mapLines[docLine];
		else
			return -1;
	}

	private List<int> mapLines = new List<int>();
}
