/*
 * Computes an edit route between two sequences. A subclass fills a 2-bit direction code for each
 * cell of an (A+1) by (B+1) grid, and BuildRoute walks that grid back from the bottom-right corner
 * into a list of states, then reverses the list into forward order. GetWeight sets the cost of
 * each item, and the two cost rows are handed to FillRoutes.
 */
using System;
using System.Collections.Generic;
using Devart.SytaTor.TextComparer;
using Devart.Shell;

namespace ksqU
{
	/// <summary>
	/// Base for comparers that build the route of comparison states between two sequences.
	/// </summary>
	internal abstract class RouteComparer<T>
	{
		protected abstract void FillRoutes(T[] source, T[] target, uint[] resMin, uint[] resMax, byte[][] routes);

		protected abstract bool Equals(T first, T second);

		protected abstract uint GetWeight(T item);

		protected ComparisonState[] BuildRoute(T[] source, T[] target)
		{
			int lengthA = source.Length;
			int lengthB = target.Length;

			if (lengthA + lengthB == 0)
			{
				return new ComparisonState[0];
			}

			uint[] resMin = new uint[lengthB + 1];
			uint[] resMax = new uint[lengthB + 1];
			byte[][] routes = new byte[lengthA + 1][];
			// Four cells fit in a byte, so B = 5 needs 2 bytes for its 6 columns.
			int rowSize = lengthB / 4 + 1;

			for (int row = 0; row <= lengthA; row++)
			{
				routes[row] = new byte[rowSize];
			}

			// Costs start at bit 31, and row 0 adds up target weights; their low two bits are set
			// to 2, matching the code written across route row 0.
			uint k = 1u << 31;
			resMin[0] = k | 2;

			for (int column = 1; column <= lengthB; column++)
			{
				k += GetWeight(target[column - 1]);
				resMin[column] = k | 2;
			}

			ArrayPacker.Fill2BitsArrayWithValue(routes[0], 2);

			FillRoutes(source, target, resMin, resMax, routes);

			var states = new List<ComparisonState>(lengthA + lengthB);
			int i = lengthA;
			int j = lengthB;

			// Walks back until one edge is reached: code 3 steps up, code 2 steps left, and any
			// other code steps diagonally. The cells left over become Removed or Added.
			do
			{
				ComparisonState state;

				switch (ArrayPacker.GetValueFrom2BitsArray(routes[i], j))
				{
					case 0:
						state = Equals(source[i - 1], target[j - 1]) ? ComparisonState.Equal : ComparisonState.Different;
						break;
					case 1:
						state = ComparisonState.Modified;
						break;
					case 2:
						state = ComparisonState.Added;
						break;
					case 3:
						state = ComparisonState.Removed;
						break;
					default:
						state = ComparisonState.Different;
						break;
				}

				states.Add(state);

				if (state == ComparisonState.Removed)
				{
					i--;
				}
				else if (state == ComparisonState.Added)
				{
					j--;
				}
				else
				{
					i--;
					j--;
				}
			}
			while (i != 0 && j != 0);

			while (i-- > 0)
			{
				states.Add(ComparisonState.Removed);
			}

			while (j-- > 0)
			{
				states.Add(ComparisonState.Added);
			}

			states.Reverse();
			return states.ToArray();
		}
	}
}
