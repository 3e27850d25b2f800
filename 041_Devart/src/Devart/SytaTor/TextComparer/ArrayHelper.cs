/*
 * Moves the element at position newIndex - delta of an array to newIndex, inserting delta slots
 * when delta is positive and deleting -delta elements when it is negative, after clamping both
 * positions to the range that count allows. The ref parameters return the resized array, the
 * adjusted position and the adjusted delta, and startIndex returns the lower of the two positions.
 */
using System;

namespace Devart.SytaTor.TextComparer
{
	internal static class ArrayHelper
	{
		public static bool Shift<T>(int count, bool fill, 
            ref T[] items, ref int newIndex, ref int delta, out int startIndex, out T firstItem)
		{
			startIndex = 0;
			firstItem = default(T);
			if (count == 0 || delta == 0)
			{
				return false;
			}

			int oldIndex = newIndex - delta;
			if (oldIndex < 0)
			{
				newIndex -= oldIndex;
				oldIndex = 0;
			}

			if (newIndex >= count + delta)
			{
				newIndex = count + delta - 1;
			}

			if (newIndex < 0)
			{
				newIndex = 0;
			}

			if (oldIndex >= count)
			{
				oldIndex = count - 1;
			}

			if (oldIndex < 0)
			{
				oldIndex = 0;
			}

			delta = newIndex - oldIndex;
			startIndex = Math.Min(newIndex, oldIndex);
			if (items == null || delta == 0)
			{
				return false;
			}

			firstItem = items[startIndex];
			T fillValue = default(T);
			if (fill && startIndex >= 0 && startIndex < items.Length)
			{
				fillValue = items[startIndex];
			}

			if (delta < 0)
			{
				Array.Copy(items, oldIndex, items, newIndex, items.Length - oldIndex);
				Array.Resize(ref items, items.Length + delta);
			}
			else
			{
				// Example: [a,b,c,d,e] with newIndex 3 and delta 2 gives [a,b,x,b,c,d,e], where x
				// is b when fill is set and default(T) otherwise.
				int length = items.Length;
				Array.Resize(ref items, length + delta);
				Array.Copy(items, oldIndex, items, newIndex, length - oldIndex);
				for (int i = oldIndex + 1; i < newIndex; i++)
				{
					items[i] = fillValue;
				}
			}

			return true;
		}
	}
}
