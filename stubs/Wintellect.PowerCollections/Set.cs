// Stand-in for Wintellect.PowerCollections.Set<T>: an unordered set of unique items, over a HashSet<T>.
using System.Collections;
using System.Collections.Generic;

namespace Wintellect.PowerCollections
{
  public class Set<T> : ICollection<T>, IEnumerable<T>, IEnumerable
  {
    private readonly HashSet<T> items;

    public Set()
    {
      items = new HashSet<T>();
    }

    public Set(IEnumerable<T> collection)
    {
      items = new HashSet<T>(collection);
    }

    public Set(IEnumerable<T> collection, IEqualityComparer<T> equalityComparer)
    {
      items = new HashSet<T>(collection, equalityComparer);
    }

    public int Count
    {
      get { return items.Count; }
    }

    public bool IsReadOnly
    {
      get { return false; }
    }

    public void Add(T item)
    {
      items.Add(item);
    }

    public bool Contains(T item)
    {
      return items.Contains(item);
    }

    public bool Remove(T item)
    {
      return items.Remove(item);
    }

    public void Clear()
    {
      items.Clear();
    }

    public void CopyTo(T[] array, int arrayIndex)
    {
      items.CopyTo(array, arrayIndex);
    }

    public IEnumerator<T> GetEnumerator()
    {
      return items.GetEnumerator();
    }

    public Set<T> Clone()
    {
      return new Set<T>(items);
    }

    public void DifferenceWith(IEnumerable<T> other)
    {
      items.ExceptWith(other);
    }

    public void IntersectionWith(IEnumerable<T> other)
    {
      items.IntersectWith(other);
    }

    public void AddMany(IEnumerable<T> collection)
    {
      items.UnionWith(collection);
    }

    public Set<T> Intersection(IEnumerable<T> other)
    {
      var result = Clone();
      result.IntersectionWith(other);
      return result;
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }
  }
}
