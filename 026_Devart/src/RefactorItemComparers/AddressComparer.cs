/*
 * Orders refactor items by document moniker, compared case-insensitively in the invariant culture.
 * Items in the same document are then ordered by the start point of their text span, using a
 * shared PointComparer.
 */
using System;
using System.Collections.Generic;
using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia.Refactor;
using Devart.Shell;

namespace RefactorItemComparers {
	class AddressComparer : IComparer<CodeRefactorItem>
	{
		static readonly PointComparer pointComparer = new PointComparer();
		public int Compare(CodeRefactorItem x, CodeRefactorItem y)
		{
			int num = string.Compare(x.Address.Moniker, y.Address.Moniker, StringComparison.InvariantCultureIgnoreCase);
			if (num != 0)
				return num;
			return pointComparer.Compare(x.Address.TextSpan.Start, y.Address.TextSpan.Start);
		}
	}
}
