using System;
using System.Collections.Generic;
using System.Globalization;

namespace Devart.Shell.Common
{
  /// <summary>
  /// The matches of a find all or replace all run, in the order found, as the find results
  /// window lists them: one line per match (one per file with FileNamesOnly).
  /// </summary>
  public class SearchResults : ISearchResultSet
  {
    private readonly FindReplaceOptions options;
    private readonly List<ISearchResult> results = new List<ISearchResult>();
    private readonly object syncRoot = new object();

    public SearchResults(FindReplaceOptions options)
    {
      this.options = options;
    }

    public FindReplaceOptions Options
    {
      get { return options; }
    }

    public ISearchResult this[int index]
    {
      get
      {
        lock (syncRoot)
          return results[index];
      }
    }

    public int MatchesCount
    {
      get
      {
        lock (syncRoot)
          return results.Count;
      }
    }

    public bool Incomplete { get; set; }

    /// <summary>How many items (documents, files) the run went through.</summary>
    public int ProcessedItemsCount { get; set; }

    public void Add(ISearchResult result)
    {
      if (result == null)
        return;
      lock (syncRoot)
        results.Add(result);
    }

    public void Clear()
    {
      lock (syncRoot)
        results.Clear();
    }

    /// <summary>The matches in the document of the moniker; null when there are none.</summary>
    public IList<ISearchResult> GetResults(string moniker)
    {
      List<ISearchResult> found = new List<ISearchResult>();
      lock (syncRoot)
      {
        foreach (ISearchResult result in results)
        {
          if (string.Equals(result.Moniker, moniker, StringComparison.OrdinalIgnoreCase))
            found.Add(result);
        }
      }
      return found.Count > 0 ? found : null;
    }

    /// <summary>
    /// The matches grouped by document, each group in the order found and the groups in the order
    /// of their documents' first matches.
    /// </summary>
    public IEnumerator<IList<ISearchResult>> GetEnumerator()
    {
      List<IList<ISearchResult>> groups = new List<IList<ISearchResult>>();
      Dictionary<string, List<ISearchResult>> byMoniker = new Dictionary<string, List<ISearchResult>>(StringComparer.OrdinalIgnoreCase);
      lock (syncRoot)
      {
        foreach (ISearchResult result in results)
        {
          string moniker = result.Moniker ?? string.Empty;
          List<ISearchResult> group;
          if (!byMoniker.TryGetValue(moniker, out group))
          {
            group = new List<ISearchResult>();
            byMoniker.Add(moniker, group);
            groups.Add(group);
          }
          group.Add(result);
        }
      }
      return groups.GetEnumerator();
    }

    /// <summary>The lines of the find results window, one for each match.</summary>
    public IEnumerable<string> AsEnumerable()
    {
      ISearchResult[] snapshot;
      lock (syncRoot)
        snapshot = results.ToArray();
      bool fileNamesOnly = (options & FindReplaceOptions.FileNamesOnly) != 0;
      foreach (ISearchResult result in snapshot)
        yield return fileNamesOnly ? result.Moniker : FormatLine(result);
    }

    private static string FormatLine(ISearchResult result)
    {
      string location = !string.IsNullOrEmpty(result.LocationInfo)
        ? result.LocationInfo
        : string.Format(CultureInfo.InvariantCulture, "{0}({1},{2})", result.Moniker, result.TextSpan.Start.Y + 1, result.TextSpan.Start.X + 1);
      return string.Format(CultureInfo.InvariantCulture, "{0}: {1}", location, result.MatchTextLine);
    }
  }
}
