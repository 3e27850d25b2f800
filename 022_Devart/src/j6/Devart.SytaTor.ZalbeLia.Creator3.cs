/*
 * Adds a position array, a target, a depth and a current position to the match state, and records
 * which position gave the best score.
 */
namespace j6
{
  internal class SequenceMatchCandidate : MatchCandidate
  {
    private int bestPosition;
    public int[] Positions;
    public k6l Target;
    public int CurrentPosition;
    public int Depth;

    public SequenceMatchCandidate(int count, k6l target)
    {
      this.Positions = new int[count];
      this.Target = target;
    }

    public int BestPosition
    {
      get
      {
        return this.bestPosition;
      }
    }

    public override void UpdateBest()
    {
      // The comparison must run before base.UpdateBest, because that call raises BestScore and the
      // test would then fail.
      if (this.CurrentScore > this.BestScore)
        this.bestPosition = this.CurrentPosition;
      base.UpdateBest();
    }
  }
}
