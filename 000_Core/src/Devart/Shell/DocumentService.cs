using System;
using System.Collections.Generic;

namespace Devart.Shell
{
  /// <summary>
  /// The file types the registered document factories open, for the pages that let the user pick
  /// some of them (070 RestoreDocumentsOptionsPage).
  /// </summary>
  internal partial class DocumentService
  {
    /// <summary>
    /// One entry per open-dialog filter of the registered factories, in the filters' display
    /// order (the first filter of a position wins, as in GetOpenDialogFilter): Item1 holds the
    /// filter's patterns as the dialog has them ("*.sql;*.txt"), Item2 its display text. Filters
    /// without a '|' and the catch-all "*.*" are skipped.
    /// </summary>
    public IEnumerable<Tuple<string, string>> GetSupportedExtensions()
    {
      SortedList<int, DialogFilter> filters = new SortedList<int, DialogFilter>();
      foreach (DocumentFactoryInfo info in documentFactories.Values)
      {
        foreach (DialogFilter filter in info.Filters)
        {
          if (filter.Filter.IndexOf('|') > 0 && !filters.ContainsKey(filter.DisplayPosition))
            filters.Add(filter.DisplayPosition, filter);
        }
      }
      List<Tuple<string, string>> result = new List<Tuple<string, string>>();
      HashSet<string> seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
      foreach (DialogFilter filter in filters.Values)
      {
        int separator = filter.Filter.IndexOf('|');
        string text = filter.Filter.Substring(0, separator);
        string patterns = filter.Filter.Substring(separator + 1);
        // A filter string may hold more pairs ("A|*.a|B|*.b"): only the first pair is taken.
        int next = patterns.IndexOf('|');
        if (next >= 0)
          patterns = patterns.Substring(0, next);
        if (patterns.Length == 0 || patterns == "*.*" || !seen.Add(patterns))
          continue;
        result.Add(Tuple.Create(patterns, text));
      }
      return result;
    }
  }
}
