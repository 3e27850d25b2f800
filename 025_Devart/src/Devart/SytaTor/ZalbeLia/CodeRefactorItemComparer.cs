/*
 * Orders refactor items first by document moniker, compared case-insensitively under invariant
 * culture, then by the start point of their text span, so items group by document and follow
 * position order within each.
 */
using System;
using System.Collections.Generic;
using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia.Refactor;

namespace Devart.SytaTor.ZalbeLia
{
  internal class CodeRefactorItemComparer : IComparer<CodeRefactorItem>
  {
    static readonly PointComparer pointComparer = new PointComparer();

    public int Compare(CodeRefactorItem x, CodeRefactorItem y)
    {
      var compare = string.Compare(x.Address.Moniker, y.Address.Moniker, StringComparison.InvariantCultureIgnoreCase);
      if (compare != 0) return compare;
      return pointComparer.Compare(x.Address.TextSpan.Start, y.Address.TextSpan.Start);
    }
  }
}
