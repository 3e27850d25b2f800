/*
 * Orders pairs by an optional custom comparison first, then by First, then by Second, using each
 * type's own CompareTo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;

namespace ksqU
{
	internal sealed class PairComparer<TFirst, TSecond> : IComparer<Pair<TFirst, TSecond>> where TFirst : IComparable<TFirst> where TSecond : IComparable<TSecond>
	{
		private Comparison<Pair<TFirst, TSecond>> comparison;

		public PairComparer()
		{
		}

		public PairComparer(Comparison<Pair<TFirst, TSecond>> comparison)
		{
			this.comparison = comparison;
		}

		public int Compare(Pair<TFirst, TSecond> x, Pair<TFirst, TSecond> y)
		{
			int result;
			// With no comparison, as after the parameterless constructor, the field order decides;
			// a zero result from the comparison also falls through to it.
			if (comparison != null)
			{
				result = comparison(x, y);
				if (result != 0)
				{
					return result;
				}
			}
			result = x.First.CompareTo(y.First);
			if (result != 0)
			{
				return result;
			}
			return x.Second.CompareTo(y.Second);
		}
	}
}
