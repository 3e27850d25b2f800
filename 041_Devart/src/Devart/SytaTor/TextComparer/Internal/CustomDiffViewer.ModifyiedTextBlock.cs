/*
 * A Modified text block that also keeps per-character states for its source and target lines in
 * two LineData objects, each starting at the block's first line on that side. Moving a start line
 * shifts the matching LineData, so lookups by absolute line number still reach the same stored
 * rows.
 */
using System;
using Devart.Shell;

namespace Devart.SytaTor.TextComparer.Internal;

internal sealed class ModifiedTextBlock : TextBlock, IModifiedTextBlock, ITextBlock, IDisposable
{
	private LineData sourceLines;

	private LineData targetLines;

	public ModifiedTextBlock(int sourceStartLine, int sourceEndLine, int targetStartLine, int targetEndLine)
		: base(ComparisonState.Modified, sourceStartLine, sourceEndLine, targetStartLine, targetEndLine)
	{
		SourceLines = new LineData(sourceStartLine, sourceEndLine - sourceStartLine);
		TargetLines = new LineData(targetStartLine, targetEndLine - targetStartLine);
	}

	public ModifiedTextBlock(ITextBlock block)
		: this(block.SourceStartLine, block.SourceEndLine, block.TargetStartLine, block.TargetEndLine)
	{
	}

	public LineData SourceLines
	{
		get
		{
			return sourceLines;
		}
		private set
		{
			sourceLines = value;
		}
	}

	public LineData TargetLines
	{
		get
		{
			return targetLines;
		}
		private set
		{
			targetLines = value;
		}
	}

	public void Dispose()
	{
		if (SourceLines != null)
		{
			SourceLines.Dispose();
			SourceLines = null;
		}
		if (TargetLines != null)
		{
			TargetLines.Dispose();
			TargetLines = null;
		}
	}

	public override int SourceStartLine
	{
		set
		{
			int delta = value - SourceStartLine;
			if (delta != 0)
			{
				SourceLines.Shift(delta);
				base.SourceStartLine = value;
			}
		}
	}

	public override int TargetStartLine
	{
		set
		{
			int delta = value - TargetStartLine;
			if (delta != 0)
			{
				TargetLines.Shift(delta);
				base.TargetStartLine = value;
			}
		}
	}

	public ComparisonState GetSourceSymbolState(int line, int position)
	{
		// The length check runs first, so an empty line, whose length is 0, yields Null here
		// instead of the Modified that LineData.GetState returns.
		if (position >= 0 && position < SourceLines.GetLineLength(line))
		{
			return SourceLines.GetState(line, position);
		}
		return ComparisonState.Null;
	}

	public ComparisonState GetTargetSymbolState(int line, int position)
	{
		if (position >= 0 && position < TargetLines.GetLineLength(line))
		{
			return TargetLines.GetState(line, position);
		}
		return ComparisonState.Null;
	}
}
