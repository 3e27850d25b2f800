/*
 * Orders refactoring items by document moniker, ignoring case under the invariant culture, and
 * then by the start point of their text span.
 */
using System;
using System.Collections.Generic;
using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia.Refactor;
namespace G6
{
	internal class CodeRefactorItemComparer : IComparer<CodeRefactorItem>
	{
		public int Compare(CodeRefactorItem x, CodeRefactorItem y)
		{
			int num = string.Compare(x.Address.Moniker, y.Address.Moniker, StringComparison.InvariantCultureIgnoreCase);
			if (num != 0)
			{
				return num;
			}
			// This is reached only when the monikers compare equal, such as "Q.sql" and "q.sql",
			// so items in one document sort by position.
			return CodeRefactorItemComparer.StartComparer.Compare(x.Address.TextSpan.Start, y.Address.TextSpan.Start);
		}

		private static readonly PointComparer StartComparer = new PointComparer();
	}
}
