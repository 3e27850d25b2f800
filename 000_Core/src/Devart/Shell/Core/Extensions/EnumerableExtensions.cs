using System;
using System.Collections;

namespace Devart.Shell.Core.Extensions
{
  /// <summary>
  /// Count and First for a non-generic sequence (a selection handed on as IEnumerable), which
  /// 071 TargetTracker and 069 DesignerBinding use to treat a one-item selection as its item.
  /// </summary>
  public static class EnumerableExtensions
  {
    /// <summary>The number of items: a collection's Count, else the items counted one by one.</summary>
    public static int Count(this IEnumerable source)
    {
      if (source == null)
        throw new ArgumentNullException("source");
      ICollection collection = source as ICollection;
      if (collection != null)
        return collection.Count;
      int count = 0;
      IEnumerator enumerator = source.GetEnumerator();
      try
      {
        while (enumerator.MoveNext())
          count++;
      }
      finally
      {
        IDisposable disposable = enumerator as IDisposable;
        if (disposable != null)
          disposable.Dispose();
      }
      return count;
    }

    /// <summary>The first item; an empty sequence has none (InvalidOperationException).</summary>
    public static object First(this IEnumerable source)
    {
      if (source == null)
        throw new ArgumentNullException("source");
      IEnumerator enumerator = source.GetEnumerator();
      try
      {
        if (enumerator.MoveNext())
          return enumerator.Current;
      }
      finally
      {
        IDisposable disposable = enumerator as IDisposable;
        if (disposable != null)
          disposable.Dispose();
      }
      throw new InvalidOperationException("The sequence contains no elements.");
    }
  }
}
