using System;
using Microsoft.VisualStudio.Package;
using Microsoft.VisualStudio.TextManager.Interop;
using Devart.Shell.LanguageService;

namespace Devart.Shell.Vs
{
  /// <summary>
  /// TextScanner implementation
  /// </summary>
  public class TextScanner : IScanner
  {
    private IVsTextLines fTextBuffer;
    private ICodeLexer fLexer;
    private string fSource;
    private int fOffset = -1;
    private int fLine = -1;

    /// <summary>
    /// Creates a TextScanner object that wraps a buffer of type IVsTextLines
    /// </summary>
    /// <param name="textBuffer">Text buffer</param>
    /// <param name="ls">LanguageService</param>
    public TextScanner(IVsTextLines textBuffer, Microsoft.VisualStudio.Package.LanguageService ls)
    {
      fTextBuffer = textBuffer;
    }

    /// <summary>
    /// Synchronizes access to the Scanner
    /// </summary>
    public object SyncObject
    {
      get
      {
        // Until the lexer has been fetched from the buffer, callers lock on the scanner itself;
        // afterwards they share the lexer's lock, so the lock object can change between calls.
        return fLexer != null ? fLexer.SyncObject : this;
      }
    }

    /// <summary>
    /// Returns token information for a given line of text.
    /// </summary>
    /// <param name="tokenInfo">Token Information</param>
    /// <param name="state">state</param>
    /// <returns>True if a token is recognized, false if not</returns>
    public bool ScanTokenAndProvideInfoAboutIt(TokenInfo tokenInfo, ref int state)
    {
      if (fLexer == null)
      {
        // The lexer is looked up lazily from the buffer's user data and cached, because it may not
        // be attached yet when the scanner is created. A failed lookup is retried on the next
        // call.
        fLexer = VsHelper.GetUserData(fTextBuffer, CommandSet.CodeLexerKey) as ICodeLexer;
        if (fLexer == null)
          return false;
      }

      if (!fLexer.Enabled)
        return false;

      lock (fLexer.SyncObject)
      {
        // SetSource must have been called first, since a null source fails here. An offset at or
        // past the end of the line means the line is exhausted.
        if (fOffset >= fSource.Length)
          return false;

        tokenInfo.StartIndex = fOffset;
        // The lexer advances fOffset past the token and updates state, which carries multi-line
        // constructs into the next line.
        int token = fLexer.GetNextToken(ref state, fSource, ref fOffset, fLine);
        if (token < 0)
          return false;

        // EndIndex is inclusive. For example, a token starting at 4 that leaves fOffset at 9 spans
        // indexes 4 to 8.
        tokenInfo.EndIndex = fOffset - 1;
        // No token raises member-select, brace-matching or similar triggers.
        tokenInfo.Trigger = TokenTriggers.None;
        switch (token)
        {
          case (int)Tokens.tkComment:
            tokenInfo.Type = TokenType.Comment;
            tokenInfo.Color = TokenColor.Comment;
            break;
          case (int)Tokens.tkDelimiter:
            tokenInfo.Type = TokenType.Delimiter;
            tokenInfo.Color = TokenColor.Text;
            break;
          case (int)Tokens.tkIdentifier:
            tokenInfo.Type = TokenType.Identifier;
            tokenInfo.Color = TokenColor.Identifier;
            break;
          case (int)Tokens.tkFloat:
          case (int)Tokens.tkHex:
          case (int)Tokens.tkNumber:
            tokenInfo.Type = TokenType.Literal;
            tokenInfo.Color = TokenColor.Number;
            break;
          case (int)Tokens.tkKeyword:
          case (int)Tokens.tkKeyword332:
          case (int)Tokens.tkKeyword2000:
          case (int)Tokens.tkKeyFormat:
            tokenInfo.Type = TokenType.Keyword;
            tokenInfo.Color = TokenColor.Keyword;
            break;
          case (int)Tokens.tkString:
            tokenInfo.Type = TokenType.String;
            tokenInfo.Color = TokenColor.String;
            break;
          case (int)Tokens.tkWhiteSpace:
            tokenInfo.Type = TokenType.WhiteSpace;
            tokenInfo.Color = TokenColor.Text;
            break;
          default:
            tokenInfo.Type = TokenType.Unknown;
            tokenInfo.Color = TokenColor.Text;
            break;
        }
        return true;
      }
    }

    /// <summary>
    /// Sets the source for the scanner
    /// </summary>
    /// <param name="source">String source</param>
    /// <param name="offset">Start offset</param>
    /// <param name="line">Current line</param>
    public void SetSource(string source, int offset, int line)
    {
      // The offset and line are kept for the successive ScanTokenAndProvideInfoAboutIt calls that
      // walk this line.
      fSource = source;
      fOffset = offset;
      fLine = line;
    }
  }
}
