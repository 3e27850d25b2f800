/// <summary>
/// Adds a best position to the tracker. Save reads the old best score before base.Save replaces it,
/// so position and score change together. Both use a strict greater-than, so a tie keeps the
/// earlier best.
/// </summary>
class PositionalMatchTracker : BestMatchTracker
{
    private int _bestPosition;
    public int[] scores;
    public int currentPosition;
    public int capacity;
    public MatchSettings settings;

    public PositionalMatchTracker(int length, MatchSettings settings)
    {
        scores = new int[length];
        this.settings = settings;
    }

    public int GetBestPosition()
    {
        return _bestPosition;
    }

    public override void Save()
    {
        if (currentScore > GetBestScore())
            _bestPosition = currentPosition;
        base.Save();
    }
}
