using System;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using VelneNo.Editor.TextSource;

namespace VelneNo.Editor
{
  /// <summary>
  /// SyntaxEdit's search (077's CustomSyntaxEdit: Find, FindNext, the incremental search and its
  /// state), over the text buffer's own search (IEditorSettings.Find). A match is selected; the
  /// caret goes to its end (forward) or start (backward).
  /// </summary>
  internal partial class SyntaxEdit
  {
    private SearchOptions searchOptions;
    private Point searchPos;
    private bool inIncrementalSearch;
    private string incrementalSearchString = string.Empty;
    private string lastSearchPattern;
    private Regex lastSearchRegex;

    /// <summary>Set while a repeated incremental search looks past the current match.</summary>
    protected bool incrSearchFlag;

    /// <summary>The caret position where the incremental search began.</summary>
    protected Point incrSearchPosition;

    public SearchOptions SearchOptions
    {
      get { return searchOptions; }
      set { searchOptions = value; }
    }

    /// <summary>Start of the last match (where the incremental search resumes as its text grows).</summary>
    public Point SearchPos
    {
      get { return searchPos; }
    }

    public bool InIncrementalSearch
    {
      get { return inIncrementalSearch; }
    }

    /// <summary>The text found so far by the incremental search.</summary>
    public string IncrementalSearchString
    {
      get { return incrementalSearchString; }
    }

    /// <summary>Starts an incremental search at the caret: typed characters then extend the searched text.</summary>
    public void StartIncrementalSearch(bool backward)
    {
      inIncrementalSearch = true;
      incrementalSearchString = string.Empty;
      incrSearchPosition = Position;
      searchPos = Position;
      if (backward)
        searchOptions |= SearchOptions.BackwardSearch;
      else
        searchOptions &= ~SearchOptions.BackwardSearch;
      OnSourceStateChanged(NotifyState.IncrementalSearchChanged, 0, 0);
    }

    public void FinishIncrementalSearch()
    {
      if (!inIncrementalSearch)
        return;
      inIncrementalSearch = false;
      incrementalSearchString = string.Empty;
      OnSourceStateChanged(NotifyState.IncrementalSearchChanged, 0, 0);
    }

    /// <summary>
    /// One step of the incremental search: <paramref name="str"/> is appended to the searched
    /// text, which is looked for from the current match's start; with <paramref name="backward"/>
    /// the last character is taken off instead and the text is looked for again from where the
    /// search began. The searched text grows only by what is found.
    /// </summary>
    public virtual bool IncrementalSearch(string str, bool backward)
    {
      if (!inIncrementalSearch)
        StartIncrementalSearch((searchOptions & SearchOptions.BackwardSearch) != 0);
      if (backward)
      {
        if (incrementalSearchString.Length > 0)
          incrementalSearchString = incrementalSearchString.Substring(0, incrementalSearchString.Length - 1);
        if (incrementalSearchString.Length == 0)
        {
          Selection.Clear();
          MoveTo(incrSearchPosition);
          searchPos = incrSearchPosition;
          return true;
        }
        return FindFrom(incrSearchPosition, incrementalSearchString, searchOptions, null);
      }
      string text = incrementalSearchString + str;
      Point start = incrementalSearchString.Length == 0 ? incrSearchPosition : searchPos;
      if (!FindFrom(start, text, searchOptions, null))
        return false;
      incrementalSearchString = text;
      return true;
    }

    /// <summary>Finds <paramref name="pattern"/> (or <paramref name="regex"/>) from the caret.</summary>
    public bool Find(string pattern, SearchOptions options, Regex regex)
    {
      Point start = Position;
      if (inIncrementalSearch && !incrSearchFlag)
        start = searchPos;
      else if ((options & SearchOptions.BackwardSearch) != 0 && !Selection.IsEmpty)
        start = searchPos;
      return FindFrom(start, pattern, options, regex);
    }

    /// <summary>Repeats the last search (the incremental one while it runs).</summary>
    public virtual bool FindNext()
    {
      if (inIncrementalSearch && incrementalSearchString.Length > 0)
      {
        incrSearchFlag = true;
        try
        {
          return Find(incrementalSearchString, searchOptions, null);
        }
        finally
        {
          incrSearchFlag = false;
        }
      }
      if (string.IsNullOrEmpty(lastSearchPattern) && lastSearchRegex == null)
        return false;
      return Find(lastSearchPattern, searchOptions, lastSearchRegex);
    }

    /// <summary>The word at the caret (what a new search looks for), or an empty string.</summary>
    public virtual string GetTextToSearchAtCursor()
    {
      Point position = Position;
      ITextStrings lines = Lines;
      if (lines == null || position.Y < 0 || position.Y >= lines.Count)
        return string.Empty;
      string line = lines[position.Y] ?? string.Empty;
      int start = Math.Min(position.X, line.Length);
      int end = start;
      while (start > 0 && IsWordChar(line[start - 1]))
        start--;
      while (end < line.Length && IsWordChar(line[end]))
        end++;
      if (start == end && end < line.Length)
        end++;
      return line.Substring(start, end - start);
    }

    private static bool IsWordChar(char ch)
    {
      return char.IsLetterOrDigit(ch) || ch == '_';
    }

    private bool FindFrom(Point start, string pattern, SearchOptions options, Regex regex)
    {
      lastSearchPattern = pattern;
      lastSearchRegex = regex;
      IEditorSettings buffer = GetBuffer() as IEditorSettings;
      if (buffer == null)
        return false;
      Point position = start;
      int length;
      Match match;
      if (!buffer.Find(pattern, (LineEndingKind)options, regex, ref position, out length, out match))
        return false;
      searchPos = position;
      Point end = buffer.OffsetToPoint(buffer.PointToOffset(position) + length);
      Selection.SetSelection(SelectionType.Stream, position, end);
      MoveTo((options & SearchOptions.BackwardSearch) != 0 ? position : end);
      return true;
    }

    protected void ProcessIncrementalSearchKey(KeyEventArgs e)
    {
      switch (e.KeyCode)
      {
        case Keys.Escape:
        case Keys.Enter:
          FinishIncrementalSearch();
          e.Handled = true;
          break;
        case Keys.Back:
          IncrementalSearch(string.Empty, true);
          OnSourceStateChanged(NotifyState.IncrementalSearchChanged, 0, 0);
          e.Handled = true;
          break;
        case Keys.Left:
        case Keys.Right:
        case Keys.Up:
        case Keys.Down:
        case Keys.Home:
        case Keys.End:
        case Keys.PageUp:
        case Keys.PageDown:
          FinishIncrementalSearch();
          break;
      }
    }
  }
}
