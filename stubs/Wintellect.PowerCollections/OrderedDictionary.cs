// Stand-in for Wintellect.PowerCollections.OrderedDictionary<TKey, TValue>: a dictionary kept sorted by a comparison of
// its keys (enumerated in that order), over the framework's SortedDictionary.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Wintellect.PowerCollections
{
  public class OrderedDictionary<TKey, TValue> : IEnumerable<KeyValuePair<TKey, TValue>>
  {
    private readonly SortedDictionary<TKey, TValue> items;

    public OrderedDictionary(Comparison<TKey> comparison)
    {
      items = new SortedDictionary<TKey, TValue>(Comparer<TKey>.Create(comparison));
    }

    public int Count
    {
      get { return items.Count; }
    }

    public ICollection<TValue> Values
    {
      get { return items.Values; }
    }

    // A key that is already there throws, as the dictionary's Add does.
    public void Add(TKey key, TValue value)
    {
      items.Add(key, value);
    }

    public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
    {
      return items.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }
  }
}
