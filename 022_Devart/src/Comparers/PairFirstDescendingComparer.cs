/*
 * Compares int–controller pairs by First in descending order, so larger First values sort earlier.
 */
namespace Comparers
{
	using Devart.SytaTor.ZalbeLia;
	using System.Collections.Generic;
	using Wintellect.PowerCollections;
	internal class PairFirstDescendingComparer : IComparer<Pair<int, IZalbeLiaController>>
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public int Compare(Pair<int, IZalbeLiaController> x, Pair<int, IZalbeLiaController> y)
		{
			// For x.First 5 and y.First 3 this gives 3 - 5 = -2, placing x first.
			return y.First - x.First;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public PairFirstDescendingComparer()
		{
		}
	}
}
