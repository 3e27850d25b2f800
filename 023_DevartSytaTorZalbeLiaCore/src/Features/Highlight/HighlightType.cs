/*
 * Combinable highlight kinds; All, 0xF, is the four kinds together.
 */
using System;

namespace Devart.SytaTor.ZalbeLia.Core.Features.Highlight
{
	[Flags]
	public enum HighlightType
	{
		None = 0,
		Occurrences = 1,
		SyntaxPairs = 2,
		InsertValues = 4,
		Brackets = 8,
		All = 0xF
	}
}
