using System.Collections;
using System.Drawing;
using VelneNo.Editor;

namespace VelneNo.Syntax
{
  /// <summary>
  /// A highlighter that also parses its source: indentation, outlining, bracket pairs, tokens
  /// and the edit tracking the source (SourceEditor) and the editor's parts call through it.
  /// RegexLexerBase declares it. Only the members that the callers use.
  /// </summary>
  internal interface ISyntaxHighlighter
  {
    HighlighterOptions GetOptions();

    IEditTracker GetEditTracker();

    /// <summary>The text of the parsed item at <paramref name="position"/>.</summary>
    bool TryGetTextAt(Point position, out string text);

    /// <summary>The line-comment prefix (comment/uncomment selection).</summary>
    string a8b();

    bool HasSeparatorAfter(int line);

    /// <summary>Adds the parsed tokens (LineEntry) to <paramref name="tokens"/>.</summary>
    void CollectTokens(IList tokens);

    void Attach(ITextBuffer buffer);

    void ReparseText();

    int GetIndentLevel(int line, bool raw);

    /// <summary>The parsed item starting at <paramref name="position"/>.</summary>
    HighlightRun a8e(Point position);

    /// <summary>Whether <paramref name="run"/> can be collapsed/edited.</summary>
    bool a8d(HighlightRun run);

    /// <summary>The item (bracket) at <paramref name="position"/>; <paramref name="itemPosition"/> receives its matching end.</summary>
    HighlightRun a8c(Point position, out Point itemPosition);

    void a8h(Point position);

    void SetText(string[] lines);

    void Reparse();

    /// <summary>Adds the outline segments to <paramref name="segments"/>.</summary>
    void CollectSegments(IList segments);

    /// <summary>The text of <paramref name="line"/> re-indented/formatted by its styles.</summary>
    string a77(int line, string text, short[] styles);

    int a76(int line, bool raw);

    bool IsCaseSensitive();
  }
}
