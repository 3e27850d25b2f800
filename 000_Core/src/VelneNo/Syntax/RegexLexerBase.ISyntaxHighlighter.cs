using System.Collections;
using System.Drawing;
using VelneNo.Editor;

namespace VelneNo.Syntax
{
  /// <summary>
  /// RegexLexerBase as the ISyntaxHighlighter its source calls: each interface member is the
  /// lexer's own method under the callers' name (TryGetTextAt is TryGetTooltip, CollectSegments
  /// FillItems, CollectTokens FillEntries, a8e GetItem, a8c HitTestItem, a8d CanEdit, a76 and
  /// GetIndentLevel ComputeIndent, a77 TransformText, SetText the scanner's SetLinesFrom).
  /// </summary>
  internal partial class RegexLexerBase
  {
    /// <summary>
    /// The base lexer only colours: it offers no parse services of its own (its outline, indent
    /// and item hooks answer nothing until a derived lexer fills the node tree).
    /// </summary>
    HighlighterOptions ISyntaxHighlighter.GetOptions()
    {
      return HighlighterOptions.None;
    }

    /// <summary>The node tree: it follows the source's edits.</summary>
    IEditTracker ISyntaxHighlighter.GetEditTracker()
    {
      return this.GetDocument();
    }

    bool ISyntaxHighlighter.TryGetTextAt(Point position, out string text)
    {
      return this.TryGetTooltip(position, out text);
    }

    /// <summary>The rule set's line-comment prefix.</summary>
    string ISyntaxHighlighter.a8b()
    {
      return this.GetRuleSet().LineComment();
    }

    bool ISyntaxHighlighter.HasSeparatorAfter(int line)
    {
      return this.IsLineFolded(line);
    }

    void ISyntaxHighlighter.CollectTokens(IList tokens)
    {
      this.FillEntries(tokens);
    }

    /// <summary>The scanner reads its lines from <paramref name="buffer"/>.</summary>
    void ISyntaxHighlighter.Attach(ITextBuffer buffer)
    {
      this.Lines = buffer as ISearchTarget;
    }

    void ISyntaxHighlighter.ReparseText()
    {
      this.Restart();
    }

    int ISyntaxHighlighter.GetIndentLevel(int line, bool raw)
    {
      return this.ComputeIndent(line, raw);
    }

    HighlightRun ISyntaxHighlighter.a8e(Point position)
    {
      return this.GetItem(position);
    }

    bool ISyntaxHighlighter.a8d(HighlightRun run)
    {
      return this.CanEdit(run);
    }

    HighlightRun ISyntaxHighlighter.a8c(Point position, out Point itemPosition)
    {
      return this.HitTestItem(position, out itemPosition);
    }

    /// <summary>
    /// No counterpart in the lexer: the caller (go to matching bracket) reaches it only with a run
    /// that a8c (HitTestItem) found, and the base lexer finds none.
    /// </summary>
    void ISyntaxHighlighter.a8h(Point position)
    {
    }

    void ISyntaxHighlighter.SetText(string[] lines)
    {
      this.SetLinesFrom(lines);
    }

    void ISyntaxHighlighter.Reparse()
    {
      this.Restart();
    }

    void ISyntaxHighlighter.CollectSegments(IList segments)
    {
      this.FillItems(segments);
    }

    string ISyntaxHighlighter.a77(int line, string text, short[] styles)
    {
      return this.TransformText(line, text, styles);
    }

    int ISyntaxHighlighter.a76(int line, bool raw)
    {
      return this.ComputeIndent(line, raw);
    }
  }
}
