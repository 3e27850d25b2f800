/*
 * Adds an offset and a completion flag to the match state of MatchCandidate.
 */
namespace j6
{
  internal class WordMatchCandidate : MatchCandidate
  {
    public int Offset;
    public bool IsComplete;
  }
}
