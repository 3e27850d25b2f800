/*
 * Combinable filter flags in a byte; AnyEntry also sets the StartEntry bit, so its value is 3, and
 * All, 0x3F, sets all six bits.
 */
using System;

namespace Devart.SytaTor.ZalbeLia.Core.Features.Common.Options
{
	[Flags]
	public enum FilterOptions : byte
	{
		None = 0,
		StartEntry = 1 << 0,
		AnyEntry = 1 << 1 | StartEntry,
		CapitalLetters = 1 << 2,
		IgnoreWhiteSpaces = 1 << 3,
		IgnoreUnderlines = 1 << 4,
		PartialEntry = 1 << 5,
		All = 0x3F,
	}
}
