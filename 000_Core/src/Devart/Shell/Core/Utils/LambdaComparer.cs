using System;
using System.Collections.Generic;

namespace Devart.Shell.Core.Utils
{
  /// <summary>
  /// Compares two items with the function it is made with.
  /// </summary>
  public sealed class LambdaComparer<T> : IComparer<T>
  {
    private readonly Func<T, T, int> compare;

    public LambdaComparer(Func<T, T, int> compare)
    {
      if (compare == null)
        throw new ArgumentNullException("compare");
      this.compare = compare;
    }

    public int Compare(T x, T y)
    {
      return this.compare(x, y);
    }
  }
}
