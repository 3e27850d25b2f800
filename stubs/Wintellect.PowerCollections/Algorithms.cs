// Stand-in for Wintellect.PowerCollections.Algorithms: the static helpers over collections that the studio calls.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Wintellect.PowerCollections
{
  public static class Algorithms
  {
    /// <summary>Each item of the source converted, read lazily.</summary>
    public static IEnumerable<TDest> Convert<TSource, TDest>(IEnumerable<TSource> sourceCollection, Converter<TSource, TDest> converter)
    {
      if (sourceCollection == null)
        throw new ArgumentNullException("sourceCollection");
      if (converter == null)
        throw new ArgumentNullException("converter");
      foreach (TSource item in sourceCollection)
        yield return converter(item);
    }

    /// <summary>True when both collections hold as many items and each pair, in order, is equal by <paramref name="equalityComparer"/>.</summary>
    public static bool EqualCollections<T>(IEnumerable<T> collection1, IEnumerable<T> collection2, BinaryPredicate<T> equalityComparer)
    {
      if (collection1 == null)
        throw new ArgumentNullException("collection1");
      if (collection2 == null)
        throw new ArgumentNullException("collection2");
      if (equalityComparer == null)
        throw new ArgumentNullException("equalityComparer");
      using (IEnumerator<T> first = collection1.GetEnumerator())
      using (IEnumerator<T> second = collection2.GetEnumerator())
      {
        while (true)
        {
          bool more1 = first.MoveNext();
          bool more2 = second.MoveNext();
          if (more1 != more2)
            return false;
          if (!more1)
            return true;
          if (!equalityComparer(first.Current, second.Current))
            return false;
        }
      }
    }
    /// <summary>The items of <paramref name="source"/> from the last to the first, read lazily.</summary>
    public static IEnumerable<T> Reverse<T>(IList<T> source)
    {
      if (source == null)
        throw new ArgumentNullException("source");
      for (int i = source.Count - 1; i >= 0; i--)
        yield return source[i];
    }

    /// <summary>The first item that matches, or the default value when none does.</summary>
    public static T FindFirstWhere<T>(IEnumerable<T> collection, Predicate<T> predicate)
    {
      if (collection == null)
        throw new ArgumentNullException("collection");
      if (predicate == null)
        throw new ArgumentNullException("predicate");
      foreach (T item in collection)
        if (predicate(item))
          return item;
      return default(T);
    }

    /// <summary>The index of the first item that matches, or -1 when none does.</summary>
    public static int FindFirstIndexWhere<T>(IList<T> list, Predicate<T> predicate)
    {
      if (list == null)
        throw new ArgumentNullException("list");
      if (predicate == null)
        throw new ArgumentNullException("predicate");
      for (int i = 0; i < list.Count; i++)
        if (predicate(list[i]))
          return i;
      return -1;
    }

    /// <summary>The items of an untyped collection seen as T (each item is cast when read).</summary>
    public static IEnumerable<T> TypedAs<T>(IEnumerable untypedCollection)
    {
      if (untypedCollection == null)
        throw new ArgumentNullException("untypedCollection");
      foreach (object item in untypedCollection)
        yield return (T)item;
    }

    public static IList<T> TypedAs<T>(IList untypedList)
    {
      if (untypedList == null)
        throw new ArgumentNullException("untypedList");
      List<T> list = new List<T>(untypedList.Count);
      foreach (object item in untypedList)
        list.Add((T)item);
      return list;
    }

    /// <summary>Whether the two collections hold the same items, order and repeats aside.</summary>
    public static bool EqualSets<T>(IEnumerable<T> collection1, IEnumerable<T> collection2)
    {
      HashSet<T> first = new HashSet<T>(collection1);
      return first.SetEquals(collection2);
    }

    /// <summary>The collection's items in a new array, sorted by comparison.</summary>
    public static T[] Sort<T>(IEnumerable<T> collection, Comparison<T> comparison)
    {
      List<T> items = new List<T>(collection);
      items.Sort(comparison);
      return items.ToArray();
    }

    /// <summary>Finds item in a list sorted by comparer: answers how many items equal it, and in index the first of
    /// them, or where it would be inserted when there is none.</summary>
    public static int BinarySearch<T>(IList<T> list, T item, IComparer<T> comparer, out int index)
    {
      int low = 0, high = list.Count;
      while (low < high)
      {
        int middle = low + (high - low) / 2;
        if (comparer.Compare(list[middle], item) < 0)
          low = middle + 1;
        else
          high = middle;
      }
      index = low;
      int count = 0;
      while (low + count < list.Count && comparer.Compare(list[low + count], item) == 0)
        count++;
      return count;
    }
      /// <summary>Sorts the list in place (not stable).</summary>
    public static void SortInPlace<T>(IList<T> list, IComparer<T> comparer)
    {
      T[] items = new T[list.Count];
      list.CopyTo(items, 0);
      Array.Sort(items, comparer);
      for (int i = 0; i < items.Length; i++)
        list[i] = items[i];
    }

    public static void SortInPlace<T>(IList<T> list, Comparison<T> comparison)
    {
      SortInPlace(list, Comparer<T>.Create(comparison));
    }

    /// <summary>Sorts the list in place; items that compare equal keep their order.</summary>
    public static void StableSortInPlace<T>(IList<T> list, IComparer<T> comparer)
    {
      List<T> sorted = new List<T>(System.Linq.Enumerable.OrderBy(list, item => item, comparer));
      for (int i = 0; i < sorted.Count; i++)
        list[i] = sorted[i];
    }

    public static void StableSortInPlace<T>(IList<T> list, Comparison<T> comparison)
    {
      StableSortInPlace(list, Comparer<T>.Create(comparison));
    }

    /// <summary>Removes the items that match from the collection and answers them.</summary>
    public static ICollection<T> RemoveWhere<T>(ICollection<T> collection, Predicate<T> predicate)
    {
      List<T> removed = new List<T>();
      foreach (T item in collection)
        if (predicate(item))
          removed.Add(item);
      foreach (T item in removed)
        collection.Remove(item);
      return removed;
    }

    /// <summary>Whether an item of the collection matches.</summary>
    public static bool Exists<T>(IEnumerable<T> collection, Predicate<T> predicate)
    {
      foreach (T item in collection)
        if (predicate(item))
          return true;
      return false;
    }
    /// <summary>The indexes of the items that match, in order, read lazily.</summary>
    public static IEnumerable<int> FindIndicesWhere<T>(IList<T> list, Predicate<T> predicate)
    {
      for (int i = 0; i < list.Count; i++)
        if (predicate(list[i]))
          yield return i;
    }

    /// <summary>The greatest item by its own order (the first of equal ones); the collection must not be empty.</summary>
    public static T Maximum<T>(IEnumerable<T> collection) where T : IComparable<T>
    {
      return Maximum(collection, (x, y) => x.CompareTo(y));
    }

    /// <summary>The greatest item by comparison (the first of equal ones); the collection must not be empty.</summary>
    public static T Maximum<T>(IEnumerable<T> collection, Comparison<T> comparison)
    {
      using (IEnumerator<T> items = collection.GetEnumerator())
      {
        if (!items.MoveNext())
          throw new ArgumentException("The collection is empty.", "collection");
        T maximum = items.Current;
        while (items.MoveNext())
          if (comparison(items.Current, maximum) > 0)
            maximum = items.Current;
        return maximum;
      }
    }

    /// <summary>Runs the action on each item, in order.</summary>
    public static void ForEach<T>(IEnumerable<T> collection, Action<T> action)
    {
      foreach (T item in collection)
        action(item);
    }
  }
}
