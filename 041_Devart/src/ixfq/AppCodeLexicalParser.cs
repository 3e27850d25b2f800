/*
 * Adapts a token source from the IoC container to the IWrappedParser interface, and runs two-text
 * comparisons. AppCodeLexicalParser creates one AppCodeWrappedParser per text. That wrapper gets
 * tokens through ITokenSourceProvider and resets the source. A caller then advances it with
 * NextToken until the source ends or reaches its EOF token. TokenType, Token and IsCompoundToken
 * are recomputed on each read from the current token and whatever Options were last assigned.
 * TextCompareService configures a TextCompareEngineEx with the requested symbol comparison, drives
 * a comparer through a fixed call sequence and returns its source and target blocks.
 */
using System;
using Devart.Shell;
using Devart.Shell.LanguageService;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.TextComparer;

namespace ixfq
{
  internal class AppCodeLexicalParser : CodeLexicalParser
  {
    private IIocContainer container;

    public AppCodeLexicalParser(IIocContainer container)
    {
      this.container = container;
    }

    public override IWrappedParser CreateLexicalParser(string text)
    {
      return new AppCodeWrappedParser(container, text);
    }
  }

  internal class AppCodeWrappedParser : IWrappedParser, IDisposable
  {
    private ISqlTokenSource tokenSource;

    private ILexicalParserOptions options;

    internal AppCodeWrappedParser(IIocContainer container, string text)
    {
      // The source is reset right after it is obtained, so every wrapper starts from its own
      // freshly positioned source before the first NextToken.
      tokenSource = container.Resolve<ITokenSourceProvider>().GetTokens(text, false);
      tokenSource.Reset();
    }

    /// <summary>
    /// Only CodeLexicalParserOptions can mark a token as Ignore: token type 13 when IgnoreSpaces is
    /// set, or a comment when IgnoreComments is set. Every other case returns Chars, including null
    /// or other option types.
    /// </summary>
    private static LexemType GetLexemType(ILexicalParserOptions parserOptions, int tokenType)
    {
      if (parserOptions is CodeLexicalParserOptions)
      {
        var options = parserOptions as CodeLexicalParserOptions;
        if (options.IgnoreSpaces && tokenType == 13)
        {
          return LexemType.Ignore;
        }
        if (options.IgnoreComments && TokenInfo.IsComment(tokenType))
        {
          return LexemType.Ignore;
        }
      }
      return LexemType.Chars;
    }

    private static string NormalizeToken(ILexicalParserOptions parserOptions, bool ignoreCase, string text, LexemType lexemType)
    {
      if (!ShouldLowerCase(parserOptions, ignoreCase, lexemType))
      {
        return text;
      }
      return text.ToLower();
    }

    /// <summary>
    /// True only under Abstract symbol comparison for Chars, Number or Directive lexemes; since
    /// GetLexemType yields only Chars or Ignore, via IsCompoundToken this means any non-ignored
    /// token.
    /// </summary>
    private static bool IsCompoundLexem(ILexicalParserOptions parserOptions, LexemType lexemType)
    {
      return parserOptions is CodeLexicalParserOptions && (parserOptions as CodeLexicalParserOptions).SymbolComparison == SymbolComparisonType.Abstract && (lexemType == LexemType.Chars || lexemType == LexemType.Number || lexemType == LexemType.Directive);
    }

    /// <summary>
    /// IgnoreCase on the options forces lowercasing; otherwise String and Chars keep their case and
    /// other types are lowered, e.g. "SELECT" stays "SELECT" unless IgnoreCase is set.
    /// </summary>
    private static bool ShouldLowerCase(ILexicalParserOptions parserOptions, bool ignoreCase, LexemType lexemType)
    {
      if (parserOptions != null && parserOptions.IgnoreCase)
      {
        return true;
      }
      return lexemType != LexemType.String && lexemType != LexemType.Chars;
    }

    LexemType IWrappedParser.TokenType
    {
      get { return GetLexemType(((IWrappedParser) this).Options, tokenSource.CurrentToken.Type); }
    }

    string IWrappedParser.Token
    {
      get { return NormalizeToken(((IWrappedParser) this).Options, true, tokenSource.CurrentToken.Text, ((IWrappedParser) this).TokenType); }
    }

    int IWrappedParser.Line
    {
      // Reports the Y coordinate of the token's end position, so a token spanning lines is
      // attributed to its last line.
      get { return tokenSource.CurrentToken.End.Y; }
    }

    bool IWrappedParser.IsCompoundToken
    {
      get { return IsCompoundLexem(((IWrappedParser) this).Options, ((IWrappedParser) this).TokenType); }
    }

    ILexicalParserOptions IWrappedParser.Options
    {
      get { return options; }
      set { options = value; }
    }

    bool IWrappedParser.NextToken()
    {
      // Returns false both when the source is exhausted and when it lands on its EOF token, so
      // callers never see the EOF token as current.
      return tokenSource.NextToken() && !tokenSource.CurrentToken.IsEof;
    }

    public void Dispose()
    {
      if (tokenSource != null)
      {
        tokenSource.Dispose();
      }
    }
  }

  internal sealed class TextCompareService : ITextCompareService
  {
    public ITextCompareControl CreateControl(object languageService)
    {
      return new TextCompareControl(languageService as Devart.SytaTor.ILanguageService);
    }

    /// <summary>
    /// Call order is fixed: load both texts, compare, take the result, then call jxAH, and only
    /// afterwards copy the two block sets to the out parameters.
    /// </summary>
    public void Compare(string source, string target, SymbolComparisonType comparisonType, out IComparedBlocks sourceBlocks, out IComparedBlocks targetBlocks)
    {
      var comparer = 
        new LxA5(new TextCompareEngineEx { SymbolComparison = comparisonType });
      comparer.cxA3(source, target, true);
      comparer.Compare();
      CompareCompletedResult result = comparer.axAA();
      comparer.jxAH();
      sourceBlocks = result.SourceResults;
      targetBlocks = result.TargetResults;
    }
  }
}
