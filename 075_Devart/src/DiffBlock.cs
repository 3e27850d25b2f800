/*
 * DiffBlock records a comparison state and a line range on each side, with end lines exclusive,
 * plus an index slot that is only stored and returned. ModifiedDiffBlock is always Changed and
 * adds a SymbolStateMap for each side, sized to its range and holding per-symbol states keyed by
 * absolute line index. Moving a start line shifts the matching map's offset so those lookups keep
 * lining up. Dispose drops both maps.
 */
using System;
using Devart.Shell;
using Devart.Shell.Utils;

/// <summary>
/// Represents a block interval.
/// </summary>
internal class DiffBlock : ITextBlock
{
	private ComparisonState state;
	private int sourceStartLine;
	private int sourceEndLine;
	private int targetStartLine;
	private int targetEndLine;
	private int index;

	public DiffBlock(ComparisonState state, int sourceStart, int sourceEnd, int targetStart, int targetEnd)
	{
		this.state = state;
		this.sourceStartLine = sourceStart;
		this.sourceEndLine = sourceEnd;
		this.targetStartLine = targetStart;
		this.targetEndLine = targetEnd;
	}

	public ComparisonState State
	{
		get { return this.state; }
	}

	public virtual int SourceStartLine
	{
		get { return sourceStartLine; }
		set { sourceStartLine = value; }
	}

	public virtual int SourceEndLine
	{
		get { return sourceEndLine; }
		set { sourceEndLine = value; }
	}

	public virtual int TargetStartLine
	{
		get { return targetStartLine; }
		set { targetStartLine = value; }
	}

	public virtual int TargetEndLine
	{
		get { return targetEndLine; }
		set { targetEndLine = value; }
	}

	public int GetIndex()
	{
		return index;
	}

	public void SetIndex(int value)
	{
		index = value;
	}
}

/// <summary>
/// Represents a diff block interval.
/// </summary>
internal sealed class ModifiedDiffBlock : DiffBlock, IModifiedTextBlock, IDisposable
{
	private SymbolStateMap originals;
	private SymbolStateMap modifieds;

	public ModifiedDiffBlock(int sourceStart, int sourceEnd, int targetStart, int targetEnd)
		: base(ComparisonState.Changed, sourceStart, sourceEnd, targetStart, targetEnd)
	{
		// The map holds sourceEnd - sourceStart lines, so an end before the start makes the
		// SymbolStateMap constructor throw ArgumentException.
		this.originals = new SymbolStateMap(sourceStart, sourceEnd - sourceStart);
		this.modifieds = new SymbolStateMap(targetStart, targetEnd - targetStart);
	}

	public ModifiedDiffBlock(ITextBlock block)
		: this(block.SourceStartLine, block.SourceEndLine, block.TargetStartLine, block.TargetEndLine)
	{}

	/// <summary>
	/// <see cref="IDisposable.Dispose"/>
	/// </summary>
	public void Dispose()
	{
		if (originals != null)
		{
			originals.Dispose();
			originals = null;
		}
		if (modifieds != null)
		{
			modifieds.Dispose();
			modifieds = null;
		}
	}

	/// <summary>
	/// Gets an line results of source.
	/// </summary>
	public SymbolStateMap SourceSymbols
	{
		get { return originals; }
	}

	/// <summary>
	/// Gets an line results of target.
	/// </summary>
	public SymbolStateMap TargetSymbols
	{
		get { return modifieds; }
	}

	/// <summary>
	/// Gets or sets a start line of source.
	/// </summary>
	public override int SourceStartLine
	{
		set
		{
			int shift = value - base.SourceStartLine;
			if (shift != 0)
			{
				originals.AdvanceOffset(shift);
				base.SourceStartLine = value;
			}
		}
	}

	/// <summary>
	/// Gets or sets a start line of target.
	/// </summary>
	public override int TargetStartLine
	{
		set
		{
			int shift = value - base.TargetStartLine;
			if (shift != 0)
			{
				modifieds.AdvanceOffset(shift);
				base.TargetStartLine = value;
			}
		}
	}

	/// <summary>
	/// <see cref="IModifiedTextBlock.GetSourceSymbolState"/>
	/// </summary>
	public ComparisonState GetSourceSymbolState(int lineIndex, int symbolIndex)
	{
		// GetLineLength returns -1 for lines outside the map or not yet filled, so every symbol
		// index fails the check and Unknown comes back. Empty lines of length 0 also give Unknown
		// here, although GetState would report them as Changed. For a line of 5 symbols, index 4
		// reads the map and index 5 gives Unknown.
		int length = this.originals.GetLineLength(lineIndex);
		if (symbolIndex < 0 || symbolIndex >= length)
			return ComparisonState.Unknown;
		return originals.GetState(lineIndex, symbolIndex);
	}

	/// <summary>
	/// <see cref="IModifiedTextBlock.GetTargetSymbolState"/>
	/// </summary>
	public ComparisonState GetTargetSymbolState(int lineIndex, int symbolIndex)
	{
		int length = this.modifieds.GetLineLength(lineIndex);
		if (symbolIndex < 0 || symbolIndex >= length)
			return ComparisonState.Unknown;
		return modifieds.GetState(lineIndex, symbolIndex);
	}
}
