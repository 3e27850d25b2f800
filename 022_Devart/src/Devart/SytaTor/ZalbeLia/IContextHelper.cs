using Devart.Common;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.Lexer;
using System.Drawing;

namespace Devart.SytaTor.ZalbeLia
{
  /// <summary>
  /// Controls how the syntax and code context is detected for a caret position.
  /// </summary>
  public interface IContextHelper
  {
    bool NeedCutTextToPosition
    {
      get;
    }

    /// <summary>
    ///  syntax detection start token is tokenAtCaret_l - 1, 
    ///  and then we need to move position on 1 token left
    /// however, for example, for script "select * from foo" and position 13 (space before foo)
    /// syntax detection will start on token "from" syntax and foo will be current, this is the complete.
    /// but "select * from foo|" and caret position will be 
    /// syntax detection will start on "foo" token this we will get FROM_{foo}
    /// if IncludeStatementBorders is true, we start detection on "foo", so context will be STATEMENT
    /// </summary>
    bool IncludeStatementBorders
    {
      get;
    }

    bool GetTokenAfterEnd
    {
      get;
    }

    bool PreUpdateCheck(Point position);

    EntireContext CreateCustomContext(Point position, IZalbeLiaEnvironmentDescriptor environment);

    bool NeedDetectSyntaxContext(Devart.Shell.TextSpan span, Point position);

    IContextDetectorState CreateState(ISyntaxSchema syntaxSchema);
    /// <summary>
    /// cutOffset is always set and gives where the text was cut when cutToOffset is true.
    /// </summary>
    ISyntaxContext CreateSyntaxContext(IContextDetectorState state, Point relativePoint, IToken afterEnd, out Point cutOffset, bool cutToOffset);

    bool NeedDetectCodeContext(ISyntaxContext newSyntax);

    /// <summary>
    /// The status tells which detection stage has been reached when the check is made.
    /// </summary>
    bool IsContextChanged(ISyntaxContext newSyntax, ICodeContext newCode, ContextStatus status);

    void CheckContextSuppressed(IToken token, IToken previous, RelativePosition caretPosition);

    bool ResetCodeContext(ISyntaxContext newSyntax);
  }

  /// <summary>
  /// Where the caret is relative to the current token; the order runs from before the token to
  /// after it.
  /// </summary>
  public enum RelativePosition
  {
    BeforeToken,
    OnTokenStart,
    OnToken,
    OnTokenEnd,
    AfterToken,
  }
}
