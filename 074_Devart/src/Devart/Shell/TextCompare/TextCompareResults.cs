/*
 * Uses the same insertion scheme as for symbol blocks, but keyed on whole-line start numbers: a
 * text block is placed by searching the list on source start line and on target start line.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using IndexKeys;
using SymbolDiff;
using Search.Lists;
using Positions;
using TextBlocks;

namespace Devart.Shell.TextCompare
{
	internal sealed class TextCompareResults : List<ITextBlock>, ITextCompareResults, IList<ITextBlock>, ICollection<ITextBlock>, IEnumerable<ITextBlock>, System.Collections.IEnumerable
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AddResult(TextBlock block)
		{
			int sourceIndex = ListSearch.LowerBound<ITextBlock, int>(this, block.SourceStartLine, (ITextBlock item) => item.SourceStartLine) + 1;
			int targetIndex = ListSearch.LowerBound<ITextBlock, int>(this, block.TargetStartLine, (ITextBlock item) => item.TargetStartLine) + 1;
			// Taking the minimum keeps the block at or before both positions the searches give.
			int index = Math.Min(sourceIndex, targetIndex);
			base.Insert(index, block);
		}
	}
}
