/*
 * Sorts tree nodes by handing their refactor items to one shared CodeRefactorItemsComparer, so
 * nodes are ordered by document and then by start position.
 */
using System.Collections.Generic;
using Devart.SytaTor.ZalbeLia.Refactor.Rename.Models;
using Devart.Shell;
using Devart.Shell.UI;

namespace Devart.SytaTor.ZalbeLia.Refactor.Models
{
    internal class CodeRefactorTreeNodeComparer : IComparer<CodeRefactorTreeNode>
    {
        private static readonly CodeRefactorItemsComparer ItemComparer = new CodeRefactorItemsComparer();

        public int Compare(CodeRefactorTreeNode x, CodeRefactorTreeNode y)
        {
            return ItemComparer.Compare(x.RefactorItem, y.RefactorItem);
        }
    }
}
