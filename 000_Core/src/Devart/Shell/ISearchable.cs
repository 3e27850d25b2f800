using System;
using System.Collections.Generic;

namespace Devart.Shell
{
  /// <summary>
  /// A search target: a text view that finds, marks and replaces what the find/replace
  /// parameters ask for.
  /// </summary>
  public interface ISearchable
  {
    /// <summary>The text at the cursor, offered as what to find.</summary>
    string CurrentText { get; }

    /// <summary>The moniker of the document the target shows.</summary>
    string Moniker { get; }

    /// <summary>The name of the document view the target is; null when it is none.</summary>
    string DocumentView { get; }

    Guid EditorFactoryId { get; }

    FindReplaceOperations SupportedOperations { get; }

    ITargetSelection TargetSelection { get; }

    /// <summary>Starts a search with the parameters and selects the first match.</summary>
    bool Find(IFindReplaceParameters parameters);

    /// <summary>Selects the next match of the search that Find started.</summary>
    bool FindNext();

    bool FindAll(IFindReplaceParameters parameters, ISearchResultSet resultsToFill);

    int MarkAll(IFindReplaceParameters parameters, bool clearPrevious);

    bool ReplaceCurrent(IFindReplaceParameters parameters);

    int ReplaceAll(IFindReplaceParameters parameters, ISearchResultSet resultsToFill);

    void GoToResult(ISearchResult result);

    /// <summary>Keeps the results' positions up to date while the text changes.</summary>
    void TrackResults(IList<ISearchResult> results);
  }
}
