/*
 * Orders pairs by an optional custom comparison first, then by First, then by Second.
 */
using System;
using System.Collections.Generic;

namespace Devart.SytaTor.TextComparer.Internal;

internal sealed class StlValuePairComparer<TFirst, TSecond> : IComparer<StlValuePair<TFirst, TSecond>> where TFirst : IComparable<TFirst> where TSecond : IComparable<TSecond>
{
	public StlValuePairComparer()
	{
	}

	public StlValuePairComparer(Comparison<StlValuePair<TFirst, TSecond>> comparison)
	{
		this.comparison = comparison;
	}

	public int Compare(StlValuePair<TFirst, TSecond> x, StlValuePair<TFirst, TSecond> y)
	{
		if (comparison != null)
		{
			// A zero from the custom comparison falls through to the natural order: with a
			// comparison that ties everything, (1,5) still sorts before (2,0).
			int result = comparison(x, y);
			if (result != 0)
			{
				return result;
			}
		}
		int firstResult = x.First.CompareTo(y.First);
		if (firstResult != 0)
		{
			return firstResult;
		}
		return x.Second.CompareTo(y.Second);
	}

	private Comparison<StlValuePair<TFirst, TSecond>> comparison;
}
