/*
 * Binary-searches a list sorted ascending by a key taken through a converter. It returns the index
 * of the first item equal to the value, or else of the last item below it, or -1 when the list is
 * empty or every key is greater. The overload taking a count searches indexes 0..count-1 through
 * IntRangeList, so the converter maps an index to its key without building a list.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Provides methods to help when searching.
/// </summary>
internal static class NearestIndexSearch
{
	public static int IndexOfNearest<T>(int itemCount, T value, Converter<int, T> converter)
	{
		return IndexOfNearest<int, T>(new IntRangeList(itemCount), value, converter);
	}

	public static int IndexOfNearest<TItem, TValue>(IList<TItem> items, TValue value, Converter<TItem, TValue> converter)
	{
		if (items.Count == 0)
			return -1;
		int low = 0;
		int high = items.Count - 1;
		int i = 0;
		var comparer = Comparer<TValue>.Default;
		while (high - low > 1)
		{
			i = (low + high) / 2;
			if (comparer.Compare(converter(items[i]), value) >= 0)
				high = i;
			else
				low = i;
		}
		// Here low and high are adjacent or equal. With keys [10,20,30] and value 25, high=2 holds
		// 30 and low=1 holds 20, so 1 is returned; value 35 returns 2 directly, and value 5 gives
		// -1.
		int result = comparer.Compare(converter(items[high]), value);
		if (result < 0)
			return high;
		if (result == 0)
			i = high;
		else if (comparer.Compare(converter(items[low]), value) > 0)
			return -1;
		else
			i = low;
		// Steps back over equal keys, so [20,20,20] with value 20 returns 0.
		while (i > 0 && comparer.Compare(converter(items[i - 1]), value) == 0)
			i--;
		return i;
	}

	public static int IndexOfNearest<T>(IList<T> items, T value)
	{
		return IndexOfNearest(items, value, v => v);
	}

	public static TItem FindNearest<TItem, TValue>(IList<TItem> items, TValue value, Converter<TItem, TValue> converter)
	{
		int index = IndexOfNearest(items, value, converter);
		// When nothing is found the result is default(TItem), which for value types cannot be told
		// apart from a real item.
		if (index < 0)
			return default(TItem);
		return items[index];
	}

	public static T FindNearest<T>(IList<T> items, T value)
	{
		return FindNearest(items, value, v => v);
	}

	private class IntRangeList : IList<int>
	{
		private readonly int count;

		public IntRangeList(int count)
		{
			this.count = count;
		}

		public int IndexOf(int item)
		{
			return item;
		}

		public void Insert(int index, int item)
		{
			throw new NotSupportedException();
		}

		public void RemoveAt(int index)
		{
			throw new NotSupportedException();
		}

		public int this[int index]
		{
			get
			{
				return index;
			}
			set
			{
				throw new NotSupportedException();
			}
		}

		public void Add(int item)
		{
			throw new NotSupportedException();
		}

		public void Clear()
		{
			throw new NotSupportedException();
		}

		public bool Contains(int item)
		{
			return item >= 0 && item < count;
		}

		public void CopyTo(int[] array, int arrayIndex)
		{
			throw new NotSupportedException();
		}

		public int Count
		{
			get
			{
				return count;
			}
		}

		public bool IsReadOnly
		{
			get
			{
				return true;
			}
		}

		public bool Remove(int item)
		{
			throw new NotSupportedException();
		}

		public IEnumerator<int> GetEnumerator()
		{
			for (int i = 0; i < count; i++)
				yield return i;
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
