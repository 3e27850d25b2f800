/*
 * Holds the score of the current match attempt and keeps the best one seen so far. Scores start at
 * 0, so a current score becomes best only when it is strictly positive and strictly higher; a tie
 * keeps the earlier best.
 */
using Devart.SytaTor.ZalbeLia;

namespace j6
{
  internal class MatchCandidate
  {
    private int bestIndex = -1;
    public int CurrentIndex = -1;
    public int CurrentScore;
    public MatchType CurrentMatchType;
    private MatchType bestMatchType;
    private int bestScore;

    public MatchType BestMatchType
    {
      get
      {
        return this.bestMatchType;
      }
    }

    public int BestScore
    {
      get
      {
        return this.bestScore;
      }
    }

    public int BestIndex
    {
      get
      {
        return this.bestIndex;
      }
    }

    public virtual void UpdateBest()
    {
      if (this.CurrentScore <= this.bestScore)
        return;
      this.bestMatchType = this.CurrentMatchType;
      this.bestScore = this.CurrentScore;
      this.bestIndex = this.CurrentIndex;
    }

    public void ResetCurrent()
    {
      this.Reset(false);
    }

    /// <summary>
    /// ResetCurrent clears only the current state; passing true also clears the best type and
    /// score.
    /// </summary>
    public void Reset(bool resetBest)
    {
      this.CurrentMatchType = MatchType.None;
      this.CurrentScore = 0;
      if (!resetBest)
        return;
      this.bestMatchType = MatchType.None;
      this.bestScore = 0;
    }
  }
}
