/*
 * Resizes an array by a row delta and shifts the elements that follow, so the array stays aligned
 * with rows that were inserted or removed. The delta comes from clamping the row bounds. The
 * adjusted bounds and the first affected index are returned through the ref and out parameters.
 */
using System;
using System.Runtime.CompilerServices;

using Devart.Shell.TextCompare;

namespace cX
{
	/// <summary>
	/// Utility class.
	/// </summary>
	internal static class ArrayHelper
	{
		/// <summary>
		/// For internal use only.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool ShiftRows<T>(int minRow, bool addSpecialSeparator, ref T[] values, ref int lastRow, ref int countToDelete, 
			out int start, out T separator)
		{
			start = 0;
			separator = default(T);
			if (minRow == 0 || countToDelete == 0)
				return false;
			// Example: lastRow 5, countToDelete 2, minRow 10 gives top 3 and a final count of 2.
			// The array then grows by two, old items from 3 onward move to index 5, and index 4
			// receives the separator.
			int top = lastRow - countToDelete;
			if (top < 0)
			{
				lastRow = lastRow - top;
				top = 0;
			}
			if (lastRow >= minRow + countToDelete)
				lastRow = minRow + countToDelete - 1;
			if (lastRow < 0)
				lastRow = 0;
			if (top >= minRow)
				top = minRow - 1;
			if (top < 0)
				top = 0;
			// A negative count shrinks the array and shifts items left. A positive count grows it
			// and shifts items right.
			countToDelete = lastRow - top;
			start = Math.Min(lastRow, top);
			if (values == null || countToDelete == 0)
				return false;
			separator = values[start];
			T specSep = default(T);
			if (addSpecialSeparator && start >= 0 && start < values.Length)
				specSep = values[start];
			if (countToDelete < 0)
			{
				Array.Copy(values, top, values, lastRow, values.Length - top);
				Array.Resize(ref values, values.Length + countToDelete);
			}
			else
			{
				int len = values.Length;
				Array.Resize(ref values, len + countToDelete);
				Array.Copy(values, top, values, lastRow, len - top);
				// Only the gap strictly between top and lastRow is filled. It gets the element at
				// start when addSpecialSeparator is set, and default(T) otherwise.
				for (int i = top + 1; i < lastRow; i++)
				{
					values[i] = specSep;
				}
			}

			return true;
		}
	}
}
