using System.Collections.Generic;
using System.Linq;

namespace Devart.SytaTor
{
  /// <summary>Helpers for collections (the types tree's nodes enumerate no children through it).</summary>
  public static class CollectionUtils
  {
    /// <summary>An enumerator over no items.</summary>
    public static IEnumerator<T> GetEmptyEnumerator<T>()
    {
      return Enumerable.Empty<T>().GetEnumerator();
    }

    /// <summary>A read-only list of no items (a server reader's DependsOn before any is added).</summary>
    public static IList<T> GetEmptyList<T>()
    {
      return new T[0];
    }
  }
}
