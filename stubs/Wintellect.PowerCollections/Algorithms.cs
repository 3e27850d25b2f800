// Stand-in for Wintellect.PowerCollections.Algorithms: the static helpers over collections that the studio calls.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Wintellect.PowerCollections
{
  public static class Algorithms
  {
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
  }
}
