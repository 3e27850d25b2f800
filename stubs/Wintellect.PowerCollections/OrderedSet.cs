// Stand-in for Wintellect.PowerCollections.OrderedSet<T>: a set kept sorted by a comparison (items that compare
// equal count as one), over a sorted List<T> with binary search.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Wintellect.PowerCollections
{
  public class OrderedSet<T> : ICollection<T>, IEnumerable<T>, IEnumerable
  {
    private readonly List<T> items = new List<T>();
    private readonly IComparer<T> comparer;

    public OrderedSet()
      : this(Comparer<T>.Default)
    {
    }

    public OrderedSet(Comparison<T> comparison)
      : this(Comparer<T>.Create(comparison))
    {
    }

    public OrderedSet(IComparer<T> comparer)
    {
      this.comparer = comparer ?? Comparer<T>.Default;
    }

    public OrderedSet(IEnumerable<T> collection, Comparison<T> comparison)
      : this(comparison)
    {
      AddMany(collection);
    }

    public int Count
    {
      get { return items.Count; }
    }

    public bool IsReadOnly
    {
      get { return false; }
    }

    public T this[int index]
    {
      get { return items[index]; }
    }

    public IComparer<T> Comparer
    {
      get { return comparer; }
    }

    /// <summary>Adds the item, or replaces the equal one already there; true when it was new.</summary>
    public bool Add(T item)
    {
      int index = items.BinarySearch(item, comparer);
      if (index >= 0)
      {
        items[index] = item;
        return false;
      }
      items.Insert(~index, item);
      return true;
    }

    void ICollection<T>.Add(T item)
    {
      Add(item);
    }

    public void AddMany(IEnumerable<T> collection)
    {
      foreach (T item in collection)
        Add(item);
    }

    public bool Remove(T item)
    {
      int index = items.BinarySearch(item, comparer);
      if (index < 0)
        return false;
      items.RemoveAt(index);
      return true;
    }

    public bool Contains(T item)
    {
      return items.BinarySearch(item, comparer) >= 0;
    }

    public int IndexOf(T item)
    {
      int index = items.BinarySearch(item, comparer);
      return index < 0 ? -1 : index;
    }

    public void Clear()
    {
      items.Clear();
    }

    public void ForEach(Action<T> action)
    {
      foreach (T item in items.ToArray())
        action(item);
    }

    public T GetFirst()
    {
      if (items.Count == 0)
        throw new InvalidOperationException("The set is empty.");
      return items[0];
    }

    public T GetLast()
    {
      if (items.Count == 0)
        throw new InvalidOperationException("The set is empty.");
      return items[items.Count - 1];
    }

    public T RemoveFirst()
    {
      T item = GetFirst();
      items.RemoveAt(0);
      return item;
    }

    public T RemoveLast()
    {
      T item = GetLast();
      items.RemoveAt(items.Count - 1);
      return item;
    }

    public T[] ToArray()
    {
      return items.ToArray();
    }

    public void CopyTo(T[] array, int arrayIndex)
    {
      items.CopyTo(array, arrayIndex);
    }

    public IEnumerator<T> GetEnumerator()
    {
      return items.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }
  }
}
