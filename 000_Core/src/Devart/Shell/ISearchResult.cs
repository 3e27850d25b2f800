using System;

namespace Devart.Shell
{
  /// <summary>One match found by find/replace or a refactoring, as the find results list shows it.</summary>
  public interface ISearchResult
  {
    /// <summary>The moniker of the document the match is in.</summary>
    string Moniker { get; }

    /// <summary>Where the match stands in the document's text.</summary>
    TextSpan TextSpan { get; }

    string Description { get; set; }

    string DocumentView { get; set; }

    Guid EditorFactoryId { get; set; }

    string LocationInfo { get; set; }

    /// <summary>The text of the line the match is on.</summary>
    string MatchTextLine { get; set; }

    SearchResultState State { get; set; }

    /// <summary>The target the match was found in; null when there is none to go back to.</summary>
    ISearchable Target { get; }

    /// <summary>A copy of the document's text written where a replace-all changed a closed file.</summary>
    string TempFileName { get; set; }
  }
}
