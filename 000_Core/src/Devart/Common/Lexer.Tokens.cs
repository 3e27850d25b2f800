using System.Collections;

namespace Devart.Common
{
  /// <summary>
  /// The lexer in the form the studio's executors use: built with LexerBehavior flags, read token by token with
  /// GetNextToken (white space and comments skipped as the flags say), the last token in Current.
  /// </summary>
  internal sealed partial class Lexer
  {
    private LexerBehavior behavior;
    private Token currentToken;
    private Token previousToken;

    /// <summary>A lexer of <paramref name="text"/> that knows the SQL symbols but no keywords: every word is an identifier (TokenType.Word).</summary>
    public Lexer(string text, LexerBehavior behavior)
      : this(text, SqlTokens.SymbolTokens, new Hashtable(), ToOptions(behavior))
    {
      this.behavior = behavior;
    }

    public Lexer(string text, Hashtable symbols, Hashtable keywords, LexerBehavior behavior)
      : this(text, symbols, keywords, ToOptions(behavior))
    {
      this.behavior = behavior;
    }

    /// <summary>A lexer of <paramref name="text"/> with the given symbols and keywords, white space and comments read as tokens.</summary>
    public Lexer(string text, Hashtable symbols, Hashtable keywords)
      : this(text, symbols, keywords, LexerBehavior.Default)
    {
    }

    /// <summary>The text read; setting it starts the reading over on the new text.</summary>
    public string Text
    {
      get { return GetSourceText(); }
      set
      {
        SetSourceText(value);
        currentToken = previousToken = null;
      }
    }

    /// <summary>The token that GetNextToken gave last; an empty token before the first call.</summary>
    public Token Current
    {
      get { return currentToken ?? new Token(TokenType.Empty, string.Empty, 0); }
    }

    /// <summary>The next token; at the end of the text a token of TokenType.EOF.</summary>
    public Token GetNextToken()
    {
      TokenInfo info = NextToken();
      while ((info.Category == TokenType.WhiteSpace && (behavior & LexerBehavior.SkipWhiteSpace) != 0)
        || (info.Category == TokenType.Comment && (behavior & (LexerBehavior.SkipComment | LexerBehavior.SkipSpecialComment)) != 0))
        info = NextToken();
      TokenType type = info.Text == null ? TokenType.EndOfFile : info.Category;
      previousToken = currentToken;
      currentToken = new Token(type, info.Text ?? string.Empty, info.EndColumn, info.LastIndex) { Id = type == TokenType.Keyword ? info.Line : 0 };
      return currentToken;
    }

    /// <summary>The token that GetNextToken gave before the last one; an empty token when there is none.</summary>
    public Token PeekPreviousToken()
    {
      return previousToken ?? new Token(TokenType.Empty, string.Empty, 0);
    }

    private static LexerOptions ToOptions(LexerBehavior behavior)
    {
      LexerOptions options = LexerOptions.Default;
      if ((behavior & LexerBehavior.SkipWhiteSpace) != 0)
        options |= LexerOptions.SkipWhitespace;
      if ((behavior & (LexerBehavior.SkipComment | LexerBehavior.SkipSpecialComment)) != 0)
        options |= LexerOptions.SkipComments;
      return options;
    }
  }
}
