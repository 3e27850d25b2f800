using System;
using System.Collections.Generic;

namespace Devart.Shell
{
  /// <summary>
  /// Represents a result of searching things (namespaces, items and so on)
  /// in the solution. This class represents a separate tab in the search
  /// results tab control.
  /// </summary>
  public class SearchResults: List<ISearchResult>
  {
    /// <summary>
    /// Both values are set once in the constructor and exposed read-only, so a tab's view and
    /// editor never change after creation.
    /// </summary>
    string view;
    Guid editorFactoryId;

    /// <summary>
    /// Initializes a new instance of the SearchResults class with the specified
    /// parameters.
    /// </summary>
    /// <param name="editorFactoryId">ID of the editor factory that can reviel
    /// these search results.</param>
    /// <param name="view">View that is suitable for these search results.</param>
    /// <param name="results">List of the search results.</param>
    public SearchResults(Guid editorFactoryId, string view, List<ISearchResult> results): base(results)
    {
      // The base constructor copies the given results into this list, so later changes to the
      // passed list do not show up in this tab.
      this.editorFactoryId = editorFactoryId;
      this.view = view;
    }

    /// <summary>
    /// Gets a view that is suitable for these search results.
    /// </summary>
    public string View
    {
      get { return view; }
    }

    /// <summary>
    /// Gets an ID of the editor that can reveal these search results.
    /// </summary>
    public Guid EditorFactoryId
    {
      get { return editorFactoryId; }
    }
  }

}
