/*
 * Sorts preview items by comparing the CodeRefactorItem each one wraps, using the shared
 * RefactorItemsComparer, so the order is by document moniker and then by start point.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using Devart.SytaTor;

namespace Devart.SytaTor.ZalbeLia.Refactor
{
    internal class PreviewItemsComparer : IComparer<PreviewRefactorItem>
    {
        private static readonly RefactorItemsComparer _comparer = new RefactorItemsComparer();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public PreviewItemsComparer()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int Compare(PreviewRefactorItem x, PreviewRefactorItem y)
        {
            // Both arguments must be non-null, since RealItem is read directly from each.
            return _comparer.Compare(x.RealItem, y.RealItem);
        }
    }
}
