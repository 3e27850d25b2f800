/*
 * Holds the result of matching a filter: the kind of match and how many letters matched.
 */
namespace Devart.SytaTor.ZalbeLia
{
	public class FilterMatchResult
	{
		public MatchType MatchType;
		public int MatchedLettersCount;

		public FilterMatchResult(MatchType matchType, int matchedLettersCount)
		{
			this.MatchType = matchType;
			MatchedLettersCount = matchedLettersCount;
		}
	}
}
