/*
 * A Changed text block that carries a SymbolStateTable for each side, holding per-symbol states
 * for the lines it covers. Both tables are addressed by absolute line index. Moving the block's
 * start through the overridden setters shifts the matching table by the same amount, so lookups
 * keep landing on the same lines. Dispose releases both tables.
 */
using System.Runtime.CompilerServices;
using TextBlocks;
using Devart.Shell;
using SymbolStateTables;

namespace ModifiedTextBlocks
{
	internal sealed class ModifiedTextBlock : TextBlock, IModifiedTextBlock, ITextBlock, System.IDisposable
	{
		private SymbolStateTable sourceSymbols;

		private SymbolStateTable targetSymbols;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public ModifiedTextBlock(int newSourceStart, int newSourceEnd, int newTargetStart, int newTargetEnd)
			: base(ComparisonState.Changed, newSourceStart, newSourceEnd, newTargetStart, newTargetEnd)
		{
			// Each table starts at the block's first line, with capacity for its line count; a
			// negative range makes the SymbolStateTable constructor throw.
			sourceSymbols = new SymbolStateTable(newSourceStart, newSourceEnd - newSourceStart);
			targetSymbols = new SymbolStateTable(newTargetStart, newTargetEnd - newTargetStart);
		}

		/// <summary>
		/// Copies only the four bounds of an existing block; the new block's state is Changed
		/// whatever the inner block's state was.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ModifiedTextBlock(ITextBlock innerTextBlock)
			: this(innerTextBlock.SourceStartLine, innerTextBlock.SourceEndLine, innerTextBlock.TargetStartLine, innerTextBlock.TargetEndLine)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public SymbolStateTable GetSourceSymbols()
		{
			return sourceSymbols;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public SymbolStateTable GetTargetSymbols()
		{
			return targetSymbols;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Dispose()
		{
			// The null checks make a second Dispose call do nothing.
			if (sourceSymbols != null)
			{
				sourceSymbols.Dispose();
				sourceSymbols = null;
			}
			if (targetSymbols != null)
			{
				targetSymbols.Dispose();
				targetSymbols = null;
			}
		}

		public override int SourceStartLine
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				// Example: moving the start from 10 to 13 gives delta 3, so the table's base line
				// moves by 3 as well. An unchanged value touches nothing, and the end bounds are
				// never shifted here.
				int delta = value - SourceStartLine;
				if (delta != 0)
				{
					sourceSymbols.ShiftOffset(delta);
					base.SourceStartLine = value;
				}
			}
		}

		public override int TargetStartLine
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				int delta = value - TargetStartLine;
				if (delta != 0)
				{
					targetSymbols.ShiftOffset(delta);
					base.TargetStartLine = value;
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public ComparisonState GetSourceSymbolState(int lineIndex, int symIndex)
		{
			// GetRowLength returns -1 for a line outside the table or without a row. The check
			// then fails for every symIndex, and the default state is returned without calling
			// GetState.
			int rowLength = sourceSymbols.GetRowLength(lineIndex);
			if (symIndex < 0 || symIndex >= rowLength)
			{
				return default(ComparisonState);
			}
			return sourceSymbols.GetState(lineIndex, symIndex);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public ComparisonState GetTargetSymbolState(int lineIndex, int symIndex)
		{
			int rowLength = targetSymbols.GetRowLength(lineIndex);
			if (symIndex < 0 || symIndex >= rowLength)
			{
				return default(ComparisonState);
			}
			return targetSymbols.GetState(lineIndex, symIndex);
		}
	}
}
