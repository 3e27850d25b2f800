using Devart.SytaTor.ZalbeLia;

/// <summary>
/// Keeps the highest score seen and its type and index, alongside the candidate currently being
/// scored.
/// </summary>
class BestMatchTracker
{
    private MatchType _type;
    private int _score;

    public MatchType currentMatchType;
    public int currentScore;

    public MatchType GetBestMatchType()
    {
        return _type;
    }

    public int GetBestScore()
    {
        return _score;
    }

    public int GetBestIndex()
    {
        return _bestIndex;
    }

    /// <summary>
    /// Strictly greater wins, so an equal later score never replaces the earlier best. A zero score
    /// never beats the initial state.
    /// </summary>
    public virtual void Save()
    {
        if (currentScore > _score)
        {
            _type = currentMatchType;
            _score = currentScore;
            _bestIndex = currentIndex;
        }
    }

    public void Clear()
    {
        Reset(false);
    }

    /// <summary>
    /// false clears only the current candidate. true also drops the best type, score and index.
    /// Neither resets the current index.
    /// </summary>
    public void Reset(bool alltoo)
    {
        currentMatchType = MatchType.None;
        currentScore = 0;
        if (alltoo)
        {
            _type = MatchType.None;
            _score = 0;
            _bestIndex = -1;
        }
    }

    /// <summary>
    /// -1 means no candidate has been saved yet.
    /// </summary>
    private int _bestIndex = -1;
    public int currentIndex = -1;
}
