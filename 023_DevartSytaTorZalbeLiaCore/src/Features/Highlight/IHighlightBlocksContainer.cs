/*
 * Looks up highlight items either by group id or as the items containing a given token.
 */
using System.Collections.Generic;

namespace Devart.SytaTor.ZalbeLia.Core.Features.Highlight
{
	public interface IHighlightBlocksContainer
	{
		IEnumerable<HighlightItem> GetHighlightBlocks(int groupId);
		IEnumerable<HighlightItem> GetContainingItems(int token);
	}
}
