/*
 * Orders refactor nodes by the items their GetItem returns, so nodes sort by document moniker and
 * then by text position.
 */
using System.Collections.Generic;

namespace Devart.SytaTor.ZalbeLia
{
  internal class RefactorNodeComparer : IComparer<RefactorNode>
  {
    static readonly CodeRefactorItemComparer itemComparer = new CodeRefactorItemComparer();

    public int Compare(RefactorNode x, RefactorNode y)
    {
      return itemComparer.Compare(x.GetItem(), y.GetItem());
    }
  }
}
