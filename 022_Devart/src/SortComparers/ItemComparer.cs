using System.Collections.Generic;

using ComparisonHelpers;
using SortingModels;

namespace SortComparers
{
    /// <summary> 
    /// Compares sortable items with a shared comparison provider. 
    /// </summary> 
    internal class ItemComparer : IComparer<SortableItem>
    {
        /// <summary>
        /// A single static provider is shared by every comparer instance.
        /// </summary>
        private static readonly ComparisonProvider _comparer = new ComparisonProvider();

        #region IComparer<SortableItem> Members

        /// <summary> 
        /// Compare method for two SortableItem instances. 
        /// </summary> 
        /// <param name="entry1">The first item</param>
        /// <param name="entry2">The second item</param>
        /// <returns>
        /// Less than zero if entry1 is less than entry2
        /// Zero if entry1 is equal to entry2
        /// Greater than zero if entry1 is greater than entry2
        /// </returns>
        public int Compare(SortableItem entry1, SortableItem entry2)
        {
            // Items are ordered by name alone, so two items with equal names compare as equal
            // whatever else they hold.
            return _comparer.Compare(entry1.GetName(), entry2.GetName());
        }

        #endregion
    }
}
