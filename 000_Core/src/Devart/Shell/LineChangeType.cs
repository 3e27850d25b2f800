using System;

namespace Devart.Shell
{
	/// <summary>
	/// How a line of a text is touched by the changed blocks: a block starts on it (Line), a block
	/// was inserted right below it (Bottom), or it lies inside a block (Inside).
	/// </summary>
	[Flags]
	public enum LineChangeType
	{
		None = 0,
		Line = 1,
		Bottom = 2,
		Inside = 4,
		AddedOrModifiedTextInSource = Line | Inside,
		NewlyInsertedInSource = Bottom,
		Any = Line | Bottom | Inside
	}
}
