/*
 * Pairs a MatchType with the number of matched letters; the constructor sets both, and both stay
 * public writable fields.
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
            this.MatchedLettersCount = matchedLettersCount;
        }
    }
}
