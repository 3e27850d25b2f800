using VelneNo.Syntax;
using VelneNo.Editor.TextSource;
using VelneNo.Syntax.Lexer;

namespace VelneNo.Editor
{
  /// <summary>SyntaxEdit's lexer (077: edit.Lexer): the source's syntax service under its lexer name.</summary>
  internal partial class SyntaxEdit
  {
    private ILexer lexer;

    /// <summary>
    /// The lexer the text is coloured with; a lexer that is a syntax service (a highlighter)
    /// becomes the source's, so the source reparses with it; the edit hears of the change (077 hands the lexer its lines).
    /// </summary>
    public ILexer Lexer
    {
      get { return lexer; }
      set
      {
        if (lexer == value)
          return;
        lexer = value;
        SourceEditor source = Source as SourceEditor;
        if (source != null)
          source.SetSyntaxService(value as SyntaxDefinition);
        OnSourceStateChanged(NotifyState.SyntaxChanged, 0, 0);
        Invalidate();
      }
    }
  }
}
