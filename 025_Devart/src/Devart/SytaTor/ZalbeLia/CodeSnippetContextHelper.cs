/*
 * Decides when snippet expansion context should be computed and builds that context from the token
 * under the caret. PreUpdateCheck lets updates through only when the caret sits right after a word
 * or a closing identifier quote, and ForceUpdateContext bypasses both that check and the base
 * syntax check. The context is built from the state's snippet token or from the reverse token
 * stream, and every new context counts as changed.
 */
using System.Drawing;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.Lexer;

namespace Devart.SytaTor.ZalbeLia
{
  internal class CodeSnippetContextHelper : ContextHelperBase
  {
    private IZalbeLiaWindowHost host;
    
    public CodeSnippetContextHelper(IZalbeLiaController controller, ISchemaObjectNameConverter nameConverter, IZalbeLiaWindowHost host)
      : base(controller, nameConverter)
    {
      this.host = host;
    }

    public bool ForceUpdateContext { get; set; }


    /// <summary>
    /// Example: with line "sel" and X = 3, the character before the caret is 'l' and the caret is
    /// at the end of the line, so the result is true. With X = 2 the caret is followed by 'l', a
    /// letter, so the result is false.
    /// </summary>
    public override bool PreUpdateCheck(Point position)
    {
      if (ForceUpdateContext)
        return true;

      string line = host.GetLine(position.Y);
      int prevPos = position.X - 1;
      int currentPos = position.X;
      // A caret at column 0, an empty line or a position past the end of the line fails this guard
      // and gives false.
      if (!string.IsNullOrEmpty(line) && prevPos >= 0 && prevPos < line.Length)
        if (char.IsLetterOrDigit(line[prevPos]) || nameConverter.IdentQuoteEnd == line[prevPos])
          return currentPos >= line.Length || !char.IsLetterOrDigit(line[currentPos]);

      return false;
    }

    /// <summary>
    /// Only these three token type codes can be expanded as a snippet; any other token gives no
    /// context.
    /// </summary>
    private bool IsTokenAllowed(int tokenInfo)
    {
      switch (tokenInfo)
      {
        case 13:
        case 16:
        case 42:
          return true;
      }
      return false;
    }

    public override EntireContext CreateCustomContext(Point position, IZalbeLiaEnvironmentDescriptor environment)
    {
      EntireContext context = null;
      // Tokens are taken from the caret backwards, so the current token is the one at or just
      // before the caret.
      var tokens = ((Source)host.CodeSource).GetReverseTokens(position);
      var expandToken = tokens.CurrentToken;
      // Returns null when there is no token or its type is not allowed, so callers must handle a
      // missing context.
      if (expandToken != null && IsTokenAllowed(expandToken.Type))
      {
        context = new EntireContext();
        context.Position = position;
        context.Environment = environment;
        context.Host = host;
        context.SyntaxContext = new CodeSnippetContext(expandToken.Text, expandToken.TextSpan.Start, expandToken.TextSpan.End);
      }

      return context;
    }

    public override bool NeedDetectSyntaxContext(Shell.TextSpan span, Point position)
    {
      if (ForceUpdateContext)
        return true;

      return base.NeedDetectSyntaxContext(span, position);
    }

    public override IContextDetectorState CreateState(ISyntaxSchema syntaxSchema)
    {
      return new CodeSnippetIdentifierState();
    }

    /// <summary>
    /// Without a snippet token the context has null text and a zero-width span at relativePoint.
    /// cutOffset is always relativePoint.
    /// </summary>
    public override ISyntaxContext CreateSyntaxContext(IContextDetectorState state, Point relativePoint, IToken afterEnd, IDbLanguageService languageService, out Point cutOffset, bool cutToOffset)
    {
      var snippetToken = ((CodeSnippetIdentifierState)state).SnippetToken;
      string snippetText = null;
      Point start = relativePoint;
      Point end = relativePoint;
      if (snippetToken != null)
      {
        snippetText = snippetToken.Text;
        start = snippetToken.Start;
        end = snippetToken.End;
      }

      cutOffset = relativePoint;
      return new CodeSnippetContext(snippetText, start, end);
    }

    public override bool NeedDetectCodeContext(ISyntaxContext newSyntax)
    {
      return false;
    }

    /// <summary>
    /// Every new syntax context is treated as a change, whatever the status.
    /// </summary>
    public override bool IsContextChanged(ISyntaxContext newSyntax, ICodeContext newCode, ContextStatus status)
    {
      return true;
    }
  }
}
