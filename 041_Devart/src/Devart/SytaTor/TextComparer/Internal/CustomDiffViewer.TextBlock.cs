/*
 * Describes a matching pair of line ranges in source and target, with a fixed comparison state, a
 * settable Index and an optional mark given at construction.
 */
using System.Diagnostics;
using Devart.Shell;

namespace Devart.SytaTor.TextComparer.Internal;

/// <summary>
/// The debugger shows a block as its state, source range and target range.
/// </summary>
[DebuggerDisplay("{State} {SourceStartLine}-{SourceEndLine} => {TargetStartLine}-{TargetEndLine}")]
internal class TextBlock : ITextBlock
{
	private int sourceStartLine;

	private int sourceEndLine;

	private int targetStartLine;

	private int targetEndLine;

	private int index;

	private readonly ComparisonState state;

	private bool? isMarked;

	public TextBlock(ComparisonState state, int sourceStartLine, int sourceEndLine, int targetStartLine, int targetEndLine, bool? isMarked = null)
	{
		this.state = state;
		this.sourceStartLine = sourceStartLine;
		this.sourceEndLine = sourceEndLine;
		this.targetStartLine = targetStartLine;
		this.targetEndLine = targetEndLine;
		IsMarked = isMarked;
	}

	public int Index
	{
		get
		{
			return index;
		}
		set
		{
			index = value;
		}
	}

	public ComparisonState State => state;

	/// <summary>
	/// The line properties are virtual so a derived block can react to moves; ModifiedTextBlock
	/// shifts its stored per-character states.
	/// </summary>
	public virtual int SourceStartLine
	{
		get
		{
			return sourceStartLine;
		}
		set
		{
			sourceStartLine = value;
		}
	}

	public virtual int SourceEndLine
	{
		get
		{
			return sourceEndLine;
		}
		set
		{
			sourceEndLine = value;
		}
	}

	public virtual int TargetStartLine
	{
		get
		{
			return targetStartLine;
		}
		set
		{
			targetStartLine = value;
		}
	}

	public virtual int TargetEndLine
	{
		get
		{
			return targetEndLine;
		}
		set
		{
			targetEndLine = value;
		}
	}

	/// <summary>
	/// Only the constructor sets IsMarked; null means no mark was given.
	/// </summary>
	internal bool? IsMarked
	{
		get
		{
			return isMarked;
		}
		private set
		{
			isMarked = value;
		}
	}
}
