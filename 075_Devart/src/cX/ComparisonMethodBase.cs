/*
 * Aligns two sequences with a weighted cost table whose rows are computed by subclasses in
 * FillDirections. CompareSequences seeds the first cost row from the cumulative weights of the
 * right items. It keeps two rolling cost rows and a packed direction matrix with one row per left
 * item plus one. It then backtracks from the bottom-right corner, emitting one ComparisonState per
 * step. Leftover items on either side are drained, and the list is reversed into forward order.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Devart.Shell;
using Devart.Shell.TextCompare;
using Devart.Shell.Compare;

namespace cX
{
	/// <summary>
	/// Base class for the methods that compare two sequences of items.
	/// </summary>
	/// <typeparam name="T">Type of compared items.</typeparam>
	abstract class ComparisonMethodBase<T>
	{
		protected const int DirectionLeft = 2;

		protected const int DirectionUp = 3;

		/// <summary>
		/// For internal use only.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected ComparisonState[] CompareSequences(T[] a, T[] b)
		{
			int len1 = a.Length;
			int len2 = b.Length;
			if (len1 + len2 == 0)
				return new ComparisonState[0];
			var cur = new uint[len2 + 1];
			var prev = new uint[len2 + 1];
			var directionArray = new byte[len1 + 1][];
			// Directions take 2 bits each, four per byte, so a right length of 7 needs 2 bytes per
			// row.
			var packedArrayLength2 = len2 / 4 + 1;
			for (int i = 0; i <= len1; i++)
			{
				directionArray[i] = new byte[packedArrayLength2];
			}
			// Costs start at the top bit, and the direction code is ORed into the low bits. The
			// weights used here are multiples of four, so adding them leaves those low bits clear.
			uint weight = 0x80000000;
			prev[0] = weight | DirectionLeft;
			for (int j = 1; j <= len2; j++)
			{
				weight += GetItemWeight(b[j - 1]);
				prev[j] = weight | DirectionLeft;
			}
			ArrayPacker.Fill2BitsArrayWithValue(directionArray[0], DirectionLeft);
			FillDirections(a, b, prev, cur, directionArray);
			var result = new List<ComparisonState>(len1 + len2);
			int i1 = len1, j1 = len2;
			do
			{
				ComparisonState state;
				// Codes map as follows: 0 is a diagonal step, marked unchanged or different by
				// Equals; 1 is LeftGrayed; 2 is RightGrayed; 3 is LeftOnly.
				switch (ArrayPacker.GetValueFrom2BitsArray(directionArray[i1], j1))
				{
					case 0:
						state = Equals(a[i1 - 1], b[j1 - 1]) ? ComparisonState.Unchanged : ComparisonState.Different
							;break;
					case 1:
						state = ComparisonState.LeftGrayed;break;
					case 2:
						state = ComparisonState.RightGrayed;break;
					case 3:
						state = ComparisonState.LeftOnly;break;
					default:
						state = ComparisonState.Different;break;
				}
				result.Add(state);

				// LeftOnly consumes one left item, RightGrayed consumes one right item, and every
				// other state consumes one of each.
				if (state == ComparisonState.LeftOnly) i1--;
				else if (state == ComparisonState.RightGrayed) j1--;
				else { i1--; j1--; }
			}
			while (i1 != 0 && j1 != 0);

			while (i1-- > 0) result.Add(ComparisonState.LeftOnly);
			while (j1-- > 0) result.Add(ComparisonState.RightGrayed);
			// The backtrack emits states from the end of both sequences backwards, so reversing
			// restores forward order.
			result.Reverse();

			// Convert the result into array
			// and return it to the caller.
			return result.ToArray();
		}

		protected abstract void FillDirections(T[] a, T[] b, uint[] weights1plus2, uint[] weights2plus3, byte[][] directions);

		protected abstract bool Equals(T a, T b);

		protected abstract uint GetItemWeight(T a);
	}
}
