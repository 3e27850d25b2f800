namespace Devart.Shell
{
  /// <summary>
  /// Something find/replace can search: it hands out its current search target and walks on to
  /// the next one (a document service walks its documents, a window its views).
  /// </summary>
  public interface ITextSearchProvider
  {
    /// <summary>How many items the provider has to search.</summary>
    int ItemCount { get; }

    /// <summary>Moves to the next target and returns it; null when there is none.</summary>
    ITextSearchProvider NextTarget { get; }

    /// <summary>The target being searched now; null when there is none.</summary>
    ITextSearchProvider SearchTarget { get; }
  }
}
