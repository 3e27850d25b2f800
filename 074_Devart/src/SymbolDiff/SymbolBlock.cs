/*
 * Records one symbol-level diff result: its comparison state plus the start and end positions of
 * the matched span in the source and target text. LexemTable.ApplySymbolState treats the ends as
 * exclusive.
 */
using System.Runtime.CompilerServices;
using Devart.Shell;
using SymbolDiff;
using Positions;

namespace SymbolDiff
{
	internal sealed class SymbolBlock
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public SymbolBlock(ComparisonState state, TextPosition sourceStart, TextPosition sourceEnd, TextPosition targetStart, TextPosition targetEnd)
		{
			State = state;
			SourceStart = sourceStart;
			SourceEnd = sourceEnd;
			TargetStart = targetStart;
			TargetEnd = targetEnd;
		}

		public ComparisonState State;

		public TextPosition SourceStart;

		public TextPosition SourceEnd;

		public TextPosition TargetStart;

		public TextPosition TargetEnd;
	}
}
