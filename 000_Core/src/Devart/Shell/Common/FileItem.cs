using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Devart.Shell.Common.Utils;

namespace Devart.Shell.Common
{
  /// <summary>
  /// A file on disk as a search target of find and replace in files. The file's text is read on
  /// the first search and kept, line by line with its line breaks and encoding, until
  /// ReleaseFile; matches are sought within single lines, as the editors' find does. Replacing
  /// writes the file back in its encoding, or, for a Replace All with FindInOpenDocuments
  /// (KeepModifiedOpen), writes the new text to a temporary file that the find results window
  /// loads into an editor. A file that cannot be read, or holds NUL characters (a binary file),
  /// has no matches.
  /// </summary>
  public class FileItem : ISearchable, ITextSearchProvider
  {
    private static readonly Regex LineBreak = new Regex("\r\n|\n|\r", RegexOptions.Compiled);

    private string path;
    private List<string> lines;
    private List<string> lineBreaks;
    private Encoding encoding;
    private Regex regex;
    private bool regular;
    private string replacePattern;
    private bool backward;
    private List<LineMatch> matches;
    private int current;

    public FileItem(string path)
    {
      this.path = path;
    }

    /// <summary>The full path of the file. Setting another path lets go of the text read.</summary>
    public string Path
    {
      get { return path; }
      set
      {
        if (!string.Equals(path, value, StringComparison.OrdinalIgnoreCase))
        {
          ReleaseFile();
        }
        path = value;
      }
    }

    /// <summary>Lets go of the file's text and of the search in it.</summary>
    public void ReleaseFile()
    {
      lines = null;
      lineBreaks = null;
      encoding = null;
      matches = null;
      regex = null;
    }

    public string CurrentText
    {
      get { return null; }
    }

    public string Moniker
    {
      get { return path; }
    }

    /// <summary>None: the file opens in the view its editor factory chooses.</summary>
    public string DocumentView
    {
      get { return null; }
    }

    /// <summary>None: the file opens with the editor factory of its extension.</summary>
    public Guid EditorFactoryId
    {
      get { return Guid.Empty; }
    }

    /// <summary>No bookmarks can be set in a file that is not open.</summary>
    public FindReplaceOperations SupportedOperations
    {
      get
      {
        return FindReplaceOperations.Find | FindReplaceOperations.FindNext | FindReplaceOperations.FindAll
          | FindReplaceOperations.Replace | FindReplaceOperations.ReplaceAll;
      }
    }

    /// <summary>A file on disk has no selection.</summary>
    public ITargetSelection TargetSelection
    {
      get { return null; }
    }

    public int ItemCount
    {
      get { return 1; }
    }

    public ITextSearchProvider NextTarget
    {
      get { return null; }
    }

    public ITextSearchProvider SearchTarget
    {
      get { return this; }
    }

    /// <summary>
    /// Starts a search with the parameters: the first match from the start of the file, or from
    /// its end when searching up.
    /// </summary>
    public bool Find(IFindReplaceParameters parameters)
    {
      if (!Prepare(parameters))
      {
        matches = null;
        return false;
      }
      matches = CollectMatches();
      current = backward ? matches.Count : -1;
      return FindNext();
    }

    public bool FindNext()
    {
      if (matches == null)
      {
        return false;
      }
      current += backward ? -1 : 1;
      return current >= 0 && current < matches.Count;
    }

    /// <summary>Adds a result for each match; with FileNamesOnly one for the file's first match.</summary>
    public bool FindAll(IFindReplaceParameters parameters, ISearchResultSet resultsToFill)
    {
      if (!Prepare(parameters))
      {
        return false;
      }
      bool fileNamesOnly = (parameters.Options & FindReplaceOptions.FileNamesOnly) != 0;
      List<LineMatch> found = CollectMatches();
      foreach (LineMatch match in found)
      {
        resultsToFill.Add(CreateResult(match.Line, match.Index, match.Length));
        if (fileNamesOnly)
        {
          break;
        }
      }
      return found.Count > 0;
    }

    public int MarkAll(IFindReplaceParameters parameters, bool clearPrevious)
    {
      return 0;
    }

    /// <summary>
    /// Replaces the match that Find or FindNext selected and writes the file; the next FindNext
    /// goes on from behind the replacement.
    /// </summary>
    public bool ReplaceCurrent(IFindReplaceParameters parameters)
    {
      if (matches == null || current < 0 || current >= matches.Count)
      {
        return false;
      }
      LineMatch match = matches[current];
      string line = lines[match.Line];
      lines[match.Line] = line.Substring(0, match.Index) + match.Replacement + line.Substring(match.Index + match.Length);
      Write(path);
      matches = CollectMatches();
      Point after = new Point(match.Index + match.Replacement.Length, match.Line);
      Point at = new Point(match.Index, match.Line);
      current = matches.Count;
      for (int i = 0; i < matches.Count; i++)
      {
        if (Compare(new Point(matches[i].Index, matches[i].Line), backward ? at : after) >= 0)
        {
          current = i;
          break;
        }
      }
      if (!backward)
      {
        current--;
      }
      return true;
    }

    /// <summary>
    /// Replaces every match, adds a result for each replacement (at its place in the new text) and
    /// writes the new text: to the file, or with FindInOpenDocuments to a temporary file named in
    /// the file's first result, for the find results window to open in an editor.
    /// </summary>
    public int ReplaceAll(IFindReplaceParameters parameters, ISearchResultSet resultsToFill)
    {
      if (!Prepare(parameters))
      {
        return 0;
      }
      List<LineMatch> found = CollectMatches();
      if (found.Count == 0)
      {
        return 0;
      }
      ISearchResult first = null;
      int next = 0;
      for (int i = 0; i < lines.Count && next < found.Count; i++)
      {
        if (found[next].Line != i)
        {
          continue;
        }
        string line = lines[i];
        StringBuilder text = new StringBuilder(line.Length);
        List<Point> spans = new List<Point>();
        int position = 0;
        for (; next < found.Count && found[next].Line == i; next++)
        {
          LineMatch match = found[next];
          text.Append(line, position, match.Index - position);
          spans.Add(new Point(text.Length, match.Replacement.Length));
          text.Append(match.Replacement);
          position = match.Index + match.Length;
        }
        text.Append(line, position, line.Length - position);
        lines[i] = text.ToString();
        foreach (Point span in spans)
        {
          ISearchResult result = CreateResult(i, span.X, span.Y);
          if (first == null)
          {
            first = result;
          }
          resultsToFill.Add(result);
        }
      }
      if ((parameters.Options & FindReplaceOptions.FindInOpenDocuments) != 0)
      {
        string tempFileName = System.IO.Path.GetTempFileName();
        Write(tempFileName);
        first.TempFileName = tempFileName;
      }
      else
      {
        Write(path);
      }
      matches = null;
      return found.Count;
    }

    /// <summary>Opens the file in its editor and shows the match there.</summary>
    public void GoToResult(ISearchResult result)
    {
      IDocumentWindow window = ServiceManager.UIShell.OpenEditor(path, null, Guid.Empty, null, null, null, true);
      ITextSearchProvider provider = (window != null && window.ActiveView != null) ? window.ActiveView.Control as ITextSearchProvider : null;
      ISearchable target = (provider != null) ? (provider.SearchTarget as ISearchable ?? provider as ISearchable) : null;
      if (target != null && target != this)
      {
        target.GoToResult(result);
      }
    }

    /// <summary>The text of a file that is not open does not change under the results: nothing to track.</summary>
    public void TrackResults(IList<ISearchResult> results)
    {
    }

    public override string ToString()
    {
      return path;
    }

    private ISearchResult CreateResult(int line, int index, int length)
    {
      return new SearchResult(this, new TextSpan(index, line, index + length, line), lines[line]);
    }

    private static int Compare(Point a, Point b)
    {
      return a.Y != b.Y ? a.Y.CompareTo(b.Y) : a.X.CompareTo(b.X);
    }

    /// <summary>Reads the file if it is not read yet and makes the expression of the parameters' pattern.</summary>
    private bool Prepare(IFindReplaceParameters parameters)
    {
      regex = null;
      if (parameters == null || string.IsNullOrEmpty(parameters.Pattern) || !Load())
      {
        return false;
      }
      FindReplaceOptions options = parameters.Options;
      regular = (options & FindReplaceOptions.Regular) != 0 || parameters.PatternType == FindReplacePattern.RegExp
        || parameters.PatternType == FindReplacePattern.Regular;
      bool wholeWord = (options & FindReplaceOptions.WholeWord) != 0;
      string pattern;
      if (regular)
      {
        pattern = wholeWord ? @"\b(?:" + parameters.Pattern + @")\b" : parameters.Pattern;
      }
      else
      {
        pattern = MiscUtils.GetRegexpPattern(parameters.Pattern, parameters.PatternType == FindReplacePattern.Wildcards, wholeWord, false);
      }
      RegexOptions regexOptions = RegexOptions.CultureInvariant;
      if ((options & FindReplaceOptions.MatchCase) == 0)
      {
        regexOptions |= RegexOptions.IgnoreCase;
      }
      regex = new Regex(pattern, regexOptions);
      replacePattern = parameters.ReplacePattern ?? string.Empty;
      backward = (options & FindReplaceOptions.Backward) != 0;
      return true;
    }

    /// <summary>The non-empty matches of the expression, line by line, with their replacements.</summary>
    private List<LineMatch> CollectMatches()
    {
      List<LineMatch> found = new List<LineMatch>();
      for (int i = 0; i < lines.Count; i++)
      {
        foreach (Match match in regex.Matches(lines[i]))
        {
          if (match.Length > 0)
          {
            found.Add(new LineMatch(i, match.Index, match.Length, regular ? match.Result(replacePattern) : replacePattern));
          }
        }
      }
      return found;
    }

    private bool Load()
    {
      if (lines != null)
      {
        return lines.Count > 0;
      }
      lines = new List<string>();
      lineBreaks = new List<string>();
      string text;
      try
      {
        using (StreamReader reader = new StreamReader(path, Encoding.Default, true))
        {
          text = reader.ReadToEnd();
          encoding = reader.CurrentEncoding;
        }
      }
      catch (IOException e)
      {
        Tracer.WriteException(e);
        return false;
      }
      catch (UnauthorizedAccessException e)
      {
        Tracer.WriteException(e);
        return false;
      }
      if (text.IndexOf('\0') >= 0)
      {
        return false;
      }
      int start = 0;
      for (Match lineBreak = LineBreak.Match(text); lineBreak.Success; lineBreak = lineBreak.NextMatch())
      {
        lines.Add(text.Substring(start, lineBreak.Index - start));
        lineBreaks.Add(lineBreak.Value);
        start = lineBreak.Index + lineBreak.Length;
      }
      lines.Add(text.Substring(start));
      lineBreaks.Add(string.Empty);
      return true;
    }

    /// <summary>Writes the lines with their own line breaks in the file's encoding.</summary>
    private void Write(string fileName)
    {
      using (StreamWriter writer = new StreamWriter(fileName, false, encoding ?? Encoding.Default))
      {
        for (int i = 0; i < lines.Count; i++)
        {
          writer.Write(lines[i]);
          writer.Write(lineBreaks[i]);
        }
      }
    }

    private struct LineMatch
    {
      public readonly int Line;
      public readonly int Index;
      public readonly int Length;
      public readonly string Replacement;

      public LineMatch(int line, int index, int length, string replacement)
      {
        Line = line;
        Index = index;
        Length = length;
        Replacement = replacement;
      }
    }
  }
}
