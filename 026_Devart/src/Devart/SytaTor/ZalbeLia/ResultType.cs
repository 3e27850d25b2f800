/*
 * Flags enum of match results; MatchNotFound is zero, others combine as bits.
 */
using System;

namespace Devart.SytaTor.ZalbeLia
{
	[Flags]
	internal enum ResultType
	{
		MatchNotFound = 0,

		EntryMatchCapitalFirst = 1,

		MatchByCapital = 2,

		MatchByFirstLetters = 4,

		EntryMatchLowerFirst = 8
	}
}
