/*
 * Sorts IndexPairs by PairCount ascending and, on ties, by Offset ascending, so entries with the
 * fewest pairs come first; two entries tie only when both fields match.
 */
using System.Collections.Generic;
namespace Devart.Shell
{
	internal sealed class EngineCacheFillerHelpers
	{
		internal sealed class IndexPairComparer : IComparer<IndexPairs>
		{
			public int Compare(IndexPairs x, IndexPairs y)
			{
				if (x.PairCount > y.PairCount)
				{
					return 1;
				}
				if (x.PairCount < y.PairCount)
				{
					return -1;
				}
				if (x.Offset > y.Offset)
				{
					return 1;
				}
				if (x.Offset < y.Offset)
				{
					return -1;
				}
				return 0;
			}
		}

		internal sealed class IndexPairs
		{
			public int Offset;

			public int PairCount;
		}
	}
}
