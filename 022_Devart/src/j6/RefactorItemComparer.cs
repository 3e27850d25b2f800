/*
 * Orders wrapped refactor items by passing their inner items to one shared code refactor item
 * comparer.
 */
namespace j6
{
    using System.Collections.Generic;

    class RefactorItemComparer : IComparer<RefactorItemWrapper>
    {
        private static readonly CodeRefactorItemComparer itemComparer = new CodeRefactorItemComparer();

        public int Compare(RefactorItemWrapper x, RefactorItemWrapper y) => itemComparer.Compare(x.Item, y.Item);
    }
}
