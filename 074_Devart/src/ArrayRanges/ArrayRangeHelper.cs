/*
 * Inserts or removes a run of array slots in place, given an anchor index at and a signed amount.
 * The range is clamped to count, the clamped at and amount are written back through the refs, and
 * the array is reallocated only when the final amount is nonzero.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Design;
using System.Runtime.CompilerServices;

namespace ArrayRanges
{
	static class ArrayRangeHelper
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool AdjustArrayRange<T>(int count, bool copyRemoved, ref T[] items, ref int at, ref int amount, out int atapos, out T removed)
		{
			atapos = 0;
			removed = default(T);
			if (count != 0 && amount != 0) 
			{
				// otherEnd is the other end of the range. Clamping it to 0 shifts at by the same
				// amount so the width is preserved where possible.
				int otherEnd = at - amount;
				if (otherEnd < 0) 
				{
					at -= otherEnd;
					otherEnd = 0;
				} 
				if (at >= count + amount) at = count + amount - 1;
				if (at < 0) at = 0;
				if (otherEnd >= count) otherEnd = count - 1;
				if (otherEnd < 0) otherEnd = 0;
				amount = at - otherEnd;
				atapos = Math.Min(at, otherEnd);
				if (items != null && amount != 0) 
				{
					removed = items[atapos];
					T item = default(T);
					if (copyRemoved && atapos >= 0 && atapos < items.Length) item = items[atapos];
					// A negative amount removes slots; e.g. at 1, amount -2 gives otherEnd 3, so
					// the tail from 3 slides down to 1 and the array shrinks by two.
					if (amount < 0) 
					{ 
						Array.Copy(items, otherEnd, items, at, items.Length - otherEnd);
						Array.Resize(ref items, items.Length + amount);
					} 
					else 
					{
						int size = items.Length;
						Array.Resize(ref items, size + amount);
						Array.Copy(items, otherEnd, items, at, size - otherEnd);
						// Slot otherEnd keeps its old value; slots strictly between it and at get
						// item, which is the default unless copyRemoved.
						for (int i = otherEnd + 1; i < at; i++) 
						{
							items[i] = item;
						}
					}
					return true;
				}
			}
			return false;
		}
	}
}
