/*
 * Orders SortableItem objects by comparing their GetSortText values with a single shared
 * NaturalComparer.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using OAeNbQVToBTIVIBj7d;
using UZk7oRXGWkfErwBfOp;

namespace App.Sorting
{
    internal class EntryComparer : IComparer<SortableItem>
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int Compare(SortableItem x, SortableItem y)
        {
            return naturalComparer.Compare(x.GetSortText(), y.GetSortText());
        }
        /// <summary>
        /// Static, so every EntryComparer instance uses the same comparer.
        /// </summary>
        private static readonly NaturalComparer naturalComparer = new NaturalComparer();
    }
}
