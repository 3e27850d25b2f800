namespace Devart.Shell
{
  /// <summary>The matches a find all or replace all run collects.</summary>
  public interface ISearchResultSet
  {
    void Add(ISearchResult result);

    void Clear();

    /// <summary>How many matches were found (or replaced).</summary>
    int MatchesCount { get; }

    /// <summary>True when the run stopped before it searched everything.</summary>
    bool Incomplete { get; set; }
  }
}
