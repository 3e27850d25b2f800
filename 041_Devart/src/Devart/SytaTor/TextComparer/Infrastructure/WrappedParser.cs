/*
 * Adapts the language service's SQL token stream to the comparer's parser interface. The
 * constructor resolves a token source provider from the container and tokenizes the whole text at
 * once. NextToken then advances through that source, and the other members read the current token.
 * Each token is classified as ignorable or plain characters according to the assigned Options, and
 * its text is lower-cased when the options and its kind allow.
 */
using Devart.SytaTor.LanguageService;
using System;
using Devart.Shell;

namespace Devart.SytaTor.TextComparer.Infrastructure
{
  internal class WrappedParser : Devart.SytaTor.TextComparer.IWrappedParser, IDisposable
  {
    /// <summary>
    /// Raw token type that ConvertLexemType treats as whitespace when spaces are ignored.
    /// </summary>
    private const int WhiteSpaceTokenType = 13;

    private Devart.SytaTor.LanguageService.ISqlTokenSource m_tokenSource;
    private Devart.SytaTor.TextComparer.ILexicalParserOptions m_lexicalParserOptionsImpl;

    internal WrappedParser(IIocContainer container, string text)
    {
      ITokenSourceProvider sqlTokenSourceProvider = IocContainerExtentions.Resolve<ITokenSourceProvider>(container);
      this.m_tokenSource = sqlTokenSourceProvider.GetTokens(text, false);
      this.m_tokenSource.Reset();
    }

    LexemType Devart.SytaTor.TextComparer.IWrappedParser.TokenType
    {
      get { return WrappedParser.ConvertLexemType(((IWrappedParser)this).Options, ((Devart.Shell.LanguageService.ICodeToken)this.m_tokenSource.CurrentToken).Type); }
    }

    string Devart.SytaTor.TextComparer.IWrappedParser.Token
    {
      get { return WrappedParser.GetToken(((IWrappedParser)this).Options, true, ((Devart.Shell.LanguageService.ICodeToken)this.m_tokenSource.CurrentToken).Text, ((IWrappedParser)this).TokenType); }
    }

    int Devart.SytaTor.TextComparer.IWrappedParser.Line
    {
      // Reports the line on which the current token ends, taken from the Y of its end point.
      get { return m_tokenSource.CurrentToken.End.Y; }
    }

    bool Devart.SytaTor.TextComparer.IWrappedParser.IsCompoundToken
    {
      get { return WrappedParser.IsCompoundToken(((IWrappedParser)this).Options, ((IWrappedParser)this).TokenType); }
    }

    ILexicalParserOptions Devart.SytaTor.TextComparer.IWrappedParser.Options
    {
      get { return m_lexicalParserOptionsImpl; }
      set { m_lexicalParserOptionsImpl = value; }
    }


    bool Devart.SytaTor.TextComparer.IWrappedParser.NextToken()
    {
      // Returns false both when the source runs out and when the new current token is the
      // end-of-file marker, so callers never see that marker.
      return m_tokenSource.NextToken() && !m_tokenSource.CurrentToken.IsEof;
    }

    /// <summary>
    /// Any options other than CodeLexicalParserOptions, including null, yield Chars. For example, a
    /// whitespace token of type 13 becomes Ignore when IgnoreSpaces is set.
    /// </summary>
    private static LexemType ConvertLexemType(ILexicalParserOptions options, int lexemType)
    {
      if (options is CodeLexicalParserOptions)
      {
        CodeLexicalParserOptions codeLexicalParserOptions = options as CodeLexicalParserOptions;
        if (codeLexicalParserOptions.IgnoreSpaces && lexemType == WhiteSpaceTokenType)
          return LexemType.Ignore;
        if (codeLexicalParserOptions.IgnoreComments && TokenInfo.IsComment(lexemType))
          return LexemType.Ignore;
      }
      return LexemType.Chars;
    }

    private static string GetToken(ILexicalParserOptions options, bool getUpperLexemType, string token, LexemType lexemType)
    {
      if (!WrappedParser.CanGetToLower(options, getUpperLexemType, lexemType))
        return token;

      return token.ToLower();
    }

    /// <summary>
    /// Only CodeLexicalParserOptions with Complete symbol comparison can mark String, Number or
    /// Directive tokens as compound.
    /// </summary>
    private static bool IsCompoundToken(ILexicalParserOptions options, LexemType lexemType)
    {
      if (!(options is CodeLexicalParserOptions))
        return false;
      if ((options as CodeLexicalParserOptions).SymbolComparison != SymbolComparisonType.Complete)
        return false;
      switch (lexemType)
      {
        case LexemType.String:
        case LexemType.Number:
        case LexemType.Directive:
          return true;
        default:
          return false;
      }
    }

    /// <summary>
    /// With IgnoreCase set, every token is lowered, so "Select" and "SELECT" both become "select".
    /// Without it, only String and Chars keep their case. Options must be set before Token is read,
    /// because options is dereferenced here.
    /// </summary>
    private static bool CanGetToLower(ILexicalParserOptions options, bool getUpperLexemType, LexemType lexemType)
    {
      if (options.IgnoreCase)
        return true;
      switch (lexemType)
      {
        case LexemType.String:
        case LexemType.Chars:
          return false;
        default:
          return true;
      }
    }
    public void Dispose()
    {
      if (m_tokenSource == null)
        return;
      ((IDisposable)m_tokenSource).Dispose();
    }
  }
}
