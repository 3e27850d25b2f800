/*
 * Holds a comparison state plus a source line range and a target line range for one block of a
 * comparison result. The state is fixed at construction, while the four bounds are virtual and
 * settable so that subclasses can react when a block moves. Blocks built by the compare engine
 * from a start and a length use exclusive ends, start plus length. Rank is plain stored data that
 * the other members never read.
 */
using System.Runtime.CompilerServices;
using Devart.Shell;

namespace TextBlocks
{
	internal class TextBlock : ITextBlock
	{
		private ComparisonState state;

		private int sourceStart;

		private int sourceEnd;

		private int targetStart;

		private int targetEnd;

		private int rank;

		public ComparisonState State
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return state;
			}
		}

		/// <summary>
		/// Virtual so that ModifiedTextBlock can shift its source symbol table whenever the start
		/// changes; TargetStartLine is overridden the same way.
		/// </summary>
		public virtual int SourceStartLine
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return sourceStart;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				sourceStart = value;
			}
		}

		public virtual int SourceEndLine
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return sourceEnd;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				sourceEnd = value;
			}
		}

		public virtual int TargetStartLine
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return targetStart;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				targetStart = value;
			}
		}

		public virtual int TargetEndLine
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return targetEnd;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				targetEnd = value;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public TextBlock(ComparisonState newState, int newSourceStart, int newSourceEnd, int newTargetStart, int newTargetEnd)
		{
			state = newState;
			sourceStart = newSourceStart;
			sourceEnd = newSourceEnd;
			targetStart = newTargetStart;
			targetEnd = newTargetEnd;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public int GetRank()
		{
			return rank;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetRank(int value)
		{
			rank = value;
		}
	}
}
