using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text.RegularExpressions;
using Devart.Shell.Common.FindReplace.Providers;
using Devart.Shell.Utils;

namespace Devart.Shell.Common.FindReplace.Engines
{
  /// <summary>
  /// Finds and replaces the pattern of find/replace parameters in text given line by line
  /// (ITextByLinesProvider): plain text, wildcards or a regular expression, case and whole-word
  /// options, forward or backward (FindReplaceOptions.Backward). A search from a position wraps
  /// around the range once and stops where it began; a search of the whole context (FindAll,
  /// ReplaceAll) runs from the range's start to its end. Matches lie within one line; hidden
  /// lines are skipped in a forward search unless the options include hidden text.
  /// </summary>
  public class FindTextByLinesEngine
  {
    private readonly ITextByLinesProvider lines;
    private readonly Regex regex;
    private readonly bool regular;
    private readonly bool backward;
    private readonly bool searchHidden;
    private readonly bool searchContext;
    private readonly string replacePattern;
    private readonly Point origin;
    private Point position;
    private bool wrapped;
    private Match lastMatch;
    private TextSpan lastSpan = TextSpan.Empty;

    /// <summary>An engine over the whole range of <paramref name="lines"/>.</summary>
    public FindTextByLinesEngine(ITextByLinesProvider lines, IFindReplaceParameters parameters)
      : this(lines, parameters, (parameters.Options & FindReplaceOptions.Backward) != 0 ? lines.End : lines.Start, true)
    {
    }

    public FindTextByLinesEngine(ITextByLinesProvider lines, IFindReplaceParameters parameters, Point start, bool searchContext)
    {
      if (lines == null)
        throw new ArgumentNullException("lines");
      if (parameters == null)
        throw new ArgumentNullException("parameters");
      this.lines = lines;
      this.searchContext = searchContext;
      FindReplaceOptions options = parameters.Options;
      regular = (options & FindReplaceOptions.Regular) != 0 || parameters.PatternType == FindReplacePattern.RegExp
        || parameters.PatternType == FindReplacePattern.Regular;
      bool wholeWord = (options & FindReplaceOptions.WholeWord) != 0;
      string pattern = parameters.Pattern ?? string.Empty;
      if (pattern.Length > 0)
      {
        if (regular)
          pattern = wholeWord ? @"\b(?:" + pattern + @")\b" : pattern;
        else
          pattern = MiscUtils.GetRegexpPattern(pattern, parameters.PatternType == FindReplacePattern.Wildcards, wholeWord, false);
        RegexOptions regexOptions = RegexOptions.CultureInvariant;
        if ((options & FindReplaceOptions.MatchCase) == 0)
          regexOptions |= RegexOptions.IgnoreCase;
        regex = new Regex(pattern, regexOptions);
      }
      replacePattern = parameters.ReplacePattern ?? string.Empty;
      backward = (options & FindReplaceOptions.Backward) != 0;
      searchHidden = (options & FindReplaceOptions.HiddenText) != 0;
      origin = Clamp(start);
      position = origin;
    }

    /// <summary>The text searched.</summary>
    public ITextByLinesProvider Lines
    {
      get { return lines; }
    }

    /// <summary>The text of the last match (null before the first one).</summary>
    public string LastMatch
    {
      get { return lastMatch != null ? lastMatch.Value : null; }
    }

    /// <summary>The next match, or an empty span when there is none.</summary>
    public TextSpan Find()
    {
      if (regex == null)
        return TextSpan.Empty;
      TextSpan span = backward ? FindBackward() : FindForward();
      if (span.IsEmpty)
      {
        lastMatch = null;
        lastSpan = TextSpan.Empty;
      }
      return span;
    }

    /// <summary>All matches of the range, in order.</summary>
    public IList<TextSpan> FindAll()
    {
      List<TextSpan> found = new List<TextSpan>();
      if (regex == null)
        return found;
      Point start = lines.Start;
      Point end = lines.End;
      for (int y = start.Y; y <= end.Y; y++)
      {
        if (!searchHidden && lines.IsLineHidden(y))
          continue;
        string text = lines[y] ?? string.Empty;
        int from = y == start.Y ? Math.Min(start.X, text.Length) : 0;
        int to = y == end.Y ? Math.Min(end.X, text.Length) : text.Length;
        for (Match match = regex.Match(text, from); match.Success; match = match.NextMatch())
        {
          if (match.Index + match.Length > to)
            break;
          if (match.Length > 0)
            found.Add(new TextSpan(new Point(match.Index, y), new Point(match.Index + match.Length, y)));
        }
      }
      return found;
    }

    /// <summary>
    /// Replaces <paramref name="span"/> (the last match when it is empty) with the replacement
    /// (a regular expression's replacement is expanded against the match); the search goes on
    /// after the inserted text.
    /// </summary>
    public void Replace(TextSpan span)
    {
      TextSpan target = span == null || span.IsEmpty ? lastSpan : span;
      string replacement = regular && lastMatch != null ? lastMatch.Result(replacePattern) : replacePattern;
      lines.Replace(replacement, span ?? TextSpan.Empty);
      if (target == null || target.IsEmpty)
        return;
      Point start = target.Start;
      int newLine = replacement.LastIndexOf('\n');
      int lineCount = 0;
      foreach (char ch in replacement)
      {
        if (ch == '\n')
          lineCount++;
      }
      Point end = newLine < 0 ? new Point(start.X + replacement.Length, start.Y) : new Point(replacement.Length - newLine - 1, start.Y + lineCount);
      position = backward ? start : end;
    }

    private TextSpan FindForward()
    {
      Point start = lines.Start;
      Point end = lines.End;
      while (true)
      {
        Point limit = wrapped ? origin : end;
        for (int y = position.Y; y <= limit.Y && y <= end.Y; y++)
        {
          if (!searchHidden && lines.IsLineHidden(y))
            continue;
          string text = lines[y] ?? string.Empty;
          int from = y == position.Y ? Math.Min(position.X, text.Length) : (y == start.Y ? Math.Min(start.X, text.Length) : 0);
          int to = y == limit.Y ? Math.Min(limit.X, text.Length) : text.Length;
          for (Match match = regex.Match(text, from); match.Success; match = match.NextMatch())
          {
            // After the wrap the match the search began in (it starts before the origin) is found too.
            if (match.Index + match.Length > to && !(wrapped && y == limit.Y && match.Index < to))
              break;
            if (match.Length > 0)
              return Found(match, y, new Point(match.Index + match.Length, y));
          }
        }
        if (wrapped || searchContext)
          return TextSpan.Empty;
        wrapped = true;
        position = start;
      }
    }

    private TextSpan FindBackward()
    {
      Point start = lines.Start;
      Point end = lines.End;
      while (true)
      {
        Point limit = wrapped ? origin : start;
        for (int y = position.Y; y >= limit.Y && y >= start.Y; y--)
        {
          string text = lines[y] ?? string.Empty;
          int to = y == position.Y ? Math.Min(position.X, text.Length) : (y == end.Y ? Math.Min(end.X, text.Length) : text.Length);
          int from = y == limit.Y && !wrapped ? Math.Min(limit.X, text.Length) : 0;
          Match last = null;
          for (Match match = regex.Match(text, from); match.Success; match = match.NextMatch())
          {
            if (match.Index + match.Length > to)
              break;
            // After the wrap the origin's line gives the matches that end after the origin (the one the search began in too).
            if (match.Length > 0 && (!wrapped || y != limit.Y || match.Index + match.Length > limit.X))
              last = match;
          }
          if (last != null)
            return Found(last, y, new Point(last.Index, y));
        }
        if (wrapped || searchContext)
          return TextSpan.Empty;
        wrapped = true;
        position = end;
      }
    }

    private TextSpan Found(Match match, int line, Point next)
    {
      lastMatch = match;
      lastSpan = new TextSpan(new Point(match.Index, line), new Point(match.Index + match.Length, line));
      position = next;
      return lastSpan;
    }

    private Point Clamp(Point point)
    {
      Point start = lines.Start;
      Point end = lines.End;
      if (point.Y < start.Y || (point.Y == start.Y && point.X < start.X))
        return start;
      if (point.Y > end.Y || (point.Y == end.Y && point.X > end.X))
        return end;
      return point;
    }
  }
}
