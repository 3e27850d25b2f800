/*
 * Match results with values 0, 1, 2, 4 and 8, each nonzero value a separate bit.
 */
namespace Devart.SytaTor.ZalbeLia
{
	internal enum ResultType
	{
		MatchNotFound = 0,
		EntryMatchCapitalFirst = 1,
		MatchByCapital = 2,
		MatchByFirstLetters = 4,
		EntryMatchLowerFirst = 8
	}
}
