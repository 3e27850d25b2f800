using System;
using Devart.Shell;

/// <summary>
/// Represents the scroll state and caret position of an editor.
/// </summary>
internal struct ScrollState : IEquatable<ScrollState>
{
	/// <summary>
	/// Determines an empty scroll state.
	/// </summary>
	public static ScrollState Empty = new ScrollState(false);
	public readonly int scrollMax;
	public readonly int scrollMin;
	public readonly int scrollPosition;
	public readonly int scrollPage;
	public readonly int caretPosition;

	/// <summary>
	/// Captures the scroll range and the caret coordinate on the same axis.
	/// </summary>
	public ScrollState(ITextEditor editor, bool vertical)
	{
		editor.GetScrollInfo(vertical, out scrollMin, out scrollMax, out scrollPage, out scrollPosition);
		caretPosition = vertical ? editor.CaretPosition.Y : editor.CaretPosition.X;
	}

	/// <summary>
	/// Gets a boolean value determined that a scroll state is empty.
	/// </summary>
	public bool IsEmpty
	{
		// A real state whose values are all zero also counts as empty.
		get { return this.Equals(ScrollState.Empty); }
	}

	/// <summary>
	/// The flag is ignored; this exists only to build the all-zero Empty value.
	/// </summary>
	private ScrollState(bool valid)
	{
		scrollMax = scrollMin = scrollPosition = scrollPage = caretPosition = 0;
	}

	public bool Equals(ScrollState other)
	{
		return this.scrollPage == other.scrollPage
			&& this.caretPosition == other.caretPosition
			&& this.scrollMin == other.scrollMin
			&& this.scrollMax == other.scrollMax
			&& this.scrollPosition == other.scrollPosition;
	}
}

/// <summary>
/// Represents a line and column position.
/// </summary>
internal struct LinePosition
{
	public readonly int column;
	public readonly int line;

	public LinePosition(int line, int column)
	{
		this.line = line;
		this.column = column;
	}
}
