// Stand-in for Wintellect.PowerCollections.BigList<T>: a list of items by index, with Clone() (a
// shallow copy) and FindAll(predicate) (the matching items in order), over a List<T>.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Wintellect.PowerCollections
{
  public class BigList<T> : IList<T>, IEnumerable<T>, IEnumerable
  {
    private readonly List<T> items;

    public BigList()
    {
      items = new List<T>();
    }

    public BigList(IEnumerable<T> collection)
    {
      items = new List<T>(collection);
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
      set { items[index] = value; }
    }

    public void Add(T item)
    {
      items.Add(item);
    }

    public void AddRange(IEnumerable<T> collection)
    {
      items.AddRange(collection);
    }

    public void Insert(int index, T item)
    {
      items.Insert(index, item);
    }

    public bool Remove(T item)
    {
      return items.Remove(item);
    }

    public void RemoveAt(int index)
    {
      items.RemoveAt(index);
    }

    public void Clear()
    {
      items.Clear();
    }

    public bool Contains(T item)
    {
      return items.Contains(item);
    }

    public int IndexOf(T item)
    {
      return items.IndexOf(item);
    }

    public void CopyTo(T[] array, int arrayIndex)
    {
      items.CopyTo(array, arrayIndex);
    }

    public BigList<T> Clone()
    {
      return new BigList<T>(items);
    }

    public IEnumerable<T> FindAll(Predicate<T> predicate)
    {
      foreach (T item in items)
      {
        if (predicate(item))
          yield return item;
      }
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
