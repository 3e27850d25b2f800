// Stand-in for DevExpress.Mvvm.Native's enumerable helpers: ForEach over any sequence (077's scroll annotation manager applies
// options and styles to each of its descriptions with it).
using System;
using System.Collections.Generic;

namespace DevExpress.Mvvm.Native
{
  public static class EnumerableExtensions
  {
    public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
    {
      if (source == null)
        throw new ArgumentNullException("source");
      if (action == null)
        throw new ArgumentNullException("action");
      foreach (T item in source)
        action(item);
    }
  }
}
