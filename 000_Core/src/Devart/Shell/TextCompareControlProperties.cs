using System;

namespace Devart.Shell
{
	/// <summary>The view settings that a text compare view supports or that changed.</summary>
	[Flags]
	public enum TextCompareControlProperties
	{
		None = 0,
		LineNumbers = 1,
		WordWrap = 2,
		ViewWhiteSpaces = 4,
		ShowLineNumbers = LineNumbers,
		ShowWhiteSpaces = ViewWhiteSpaces
	}
}
