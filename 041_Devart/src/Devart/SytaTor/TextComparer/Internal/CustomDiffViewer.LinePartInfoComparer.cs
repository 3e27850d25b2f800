/*
 * Orders LexemItemsMapPosition values by Index and then by SubIndex, so (3,1) sorts after (3,0)
 * and before (4,0).
 */
using System.Collections.Generic;

namespace Devart.SytaTor.TextComparer.Internal;

internal sealed class LinePartInfoComparer : IComparer<LexemItemsMapPosition>
{
	public int Compare(LexemItemsMapPosition x, LexemItemsMapPosition y)
	{
		if (x.Index > y.Index)
		{
			return 1;
		}
		if (x.Index < y.Index)
		{
			return -1;
		}
		if (x.SubIndex > y.SubIndex)
		{
			return 1;
		}
		if (x.SubIndex < y.SubIndex)
		{
			return -1;
		}
		return 0;
	}
}
