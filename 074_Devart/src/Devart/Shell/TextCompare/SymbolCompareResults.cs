/*
 * Keeps symbol-level diff blocks in a list, placing each new block by searching the list on its
 * source start and on its target start.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using SymbolDiff;
using Search.Lists;
using Positions;

namespace Devart.Shell.TextCompare
{
	internal sealed class SymbolCompareResults : List<SymbolBlock>
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public SymbolCompareResults()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AddResult(SymbolBlock block)
		{
			int sourceIndex = ListSearch.LowerBound<SymbolBlock, TextPosition>(this, block.SourceStart, (SymbolBlock item) => item.SourceStart) + 1;
			int targetIndex = ListSearch.LowerBound<SymbolBlock, TextPosition>(this, block.TargetStart, (SymbolBlock item) => item.TargetStart) + 1;
			// The smaller of the two candidate indexes wins, so the block goes no later than
			// either search places it.
			int index = Math.Min(sourceIndex, targetIndex);
			base.Insert(index, block);
		}
	}
}
