/*
 * Orders RenameItem instances by passing their wrapped CodeRefactorItem objects to
 * AddressComparer.
 */
using System.Collections.Generic;
using RefactorItemComparers;

namespace RefactorItemOrdering {
	class RefactorItemComparer : IComparer<RefactorItems.RenameItem>
	{
		static readonly AddressComparer addressComparer = new AddressComparer();
		public int Compare(RefactorItems.RenameItem x, RefactorItems.RenameItem y)
		{
			return addressComparer.Compare(x.GetItem(), y.GetItem());
		}
	}
}
