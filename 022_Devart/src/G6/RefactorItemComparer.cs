/*
 * Orders wrappers by their wrapped items, comparing moniker first and then span start, as
 * CodeRefactorItemComparer does.
 */
using System.Collections.Generic;
namespace G6
{
	internal class RefactorItemComparer : IComparer<RefactorItem>
	{
		public int Compare(RefactorItem x, RefactorItem y)
		{
			return RefactorItemComparer.ItemComparer.Compare(x.GetItem(), y.GetItem());
		}

		private static readonly CodeRefactorItemComparer ItemComparer = new CodeRefactorItemComparer();
	}
}
