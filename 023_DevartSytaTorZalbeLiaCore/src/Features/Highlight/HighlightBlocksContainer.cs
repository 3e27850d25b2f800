/*
 * Base for sources of highlight blocks. Subclasses supply the items for each group, and the token
 * lookup keeps only the items of group 0 whose token list contains the given token.
 */
using System.Collections.Generic;
using System.Linq;

namespace Devart.SytaTor.ZalbeLia.Core.Features.Highlight
{
	public abstract class HighlightBlocksContainer : IHighlightBlocksContainer
	{
		#region IHighlightBlocksContainer Members

		public abstract IEnumerable<HighlightItem> GetHighlightBlocks(int groupId);

		public IEnumerable<HighlightItem> GetContainingItems(int token)
		{
			// Only group 0 is searched, so a token is found only among the items a subclass
			// returns for groupId 0.
			return GetHighlightBlocks(0).Where(item => item.Tokens.Contains(token));
		}

		#endregion
	}
}
