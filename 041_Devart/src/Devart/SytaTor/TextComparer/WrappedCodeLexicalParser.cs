/*
 * Adapts a SQL token stream to the IWrappedParser interface used by the text comparer. The
 * constructor resolves an ITokenSourceProvider from the container, tokenizes the whole text and
 * resets to the start. NextToken then advances through the tokens. The properties read the current
 * token, classify it by the Options and lowercase it when case is ignored. Dispose releases the
 * token source.
 */
using System;
using Devart.SytaTor.LanguageService;
using Devart.Shell;
using Devart.Shell.TextCompare;

namespace Devart.SytaTor.TextComparer
{
	internal class WrappedCodeLexicalParser : IWrappedParser, IDisposable
	{
		private ISqlTokenSource tokenSource;

		private ILexicalParserOptions options;

		/// <summary>
		/// This is recomputed on every read from the current token and the Options.
		/// </summary>
		LexemType IWrappedParser.TokenType => GetTokenType(((IWrappedParser)this).Options, tokenSource.CurrentToken.Type);

		string IWrappedParser.Token
		{
			get
			{
				string text = tokenSource.CurrentToken.Text;
				LexemType tokenType = ((IWrappedParser)this).TokenType;
				// TokenType is read from the same current token. Options must be set before this
				// is read, because ShouldIgnoreCase reads options.IgnoreCase directly.
				return NormalizeToken(((IWrappedParser)this).Options, true, text, tokenType);
			}
		}

		/// <summary>
		/// Reports the row of the token's end position, so a token spanning several lines counts on
		/// its last line.
		/// </summary>
		int IWrappedParser.Line => tokenSource.CurrentToken.End.Y;

		bool IWrappedParser.IsCompoundToken
		{
			get
			{
				LexemType tokenType = ((IWrappedParser)this).TokenType;
				return IsCompound(((IWrappedParser)this).Options, tokenType);
			}
		}

		ILexicalParserOptions IWrappedParser.Options
		{
			get
			{
				return options;
			}
			set
			{
				options = value;
			}
		}

		internal WrappedCodeLexicalParser(IIocContainer container, string text)
		{
			tokenSource = container.Resolve<ITokenSourceProvider>().GetTokens(text, false);
			tokenSource.Reset();
		}

		bool IWrappedParser.NextToken()
		{
			if (tokenSource.NextToken())
			{
				// Returns false at the end-of-file token, so callers never receive it as a token.
				return !tokenSource.CurrentToken.IsEof;
			}
			return false;
		}

		private static LexemType GetTokenType(ILexicalParserOptions options, int tokenType)
		{
			if (options is CodeLexicalParserOptions)
			{
				CodeLexicalParserOptions codeLexicalParserOptions = options as CodeLexicalParserOptions;
				// Returns only Ignore or Chars. Ignore is returned when the matching option is on
				// and the type is 13 or a comment; any other options object gives Chars.
				if (codeLexicalParserOptions.IgnoreSpaces && tokenType == 13)
				{
					return LexemType.Ignore;
				}
				if (codeLexicalParserOptions.IgnoreComments && TokenInfo.IsComment(tokenType))
				{
					return LexemType.Ignore;
				}
			}
			return LexemType.Chars;
		}

		private static string NormalizeToken(ILexicalParserOptions options, bool toLower, string token, LexemType tokenType)
		{
			if (!ShouldIgnoreCase(options, toLower, tokenType))
			{
				return token;
			}
			return token.ToLower();
		}

		private static bool IsCompound(ILexicalParserOptions options, LexemType tokenType)
		{
			if (options is CodeLexicalParserOptions && (options as CodeLexicalParserOptions).SymbolComparison == SymbolComparisonType.Word)
			{
				// Under Word comparison, returns true for the default type, Number or Directive,
				// and false for other types.
				if (tokenType != default(LexemType) && tokenType != LexemType.Number)
				{
					return tokenType == LexemType.Directive;
				}
				return true;
			}
			return false;
		}

		private static bool ShouldIgnoreCase(ILexicalParserOptions options, bool toLower, LexemType tokenType)
		{
			if (options.IgnoreCase)
			{
				return true;
			}
			// Without IgnoreCase, String and Chars keep their case and all other types are
			// lowercased. Since GetTokenType yields only Chars or Ignore, only Ignore tokens are
			// lowercased in that case.
			if (tokenType != LexemType.String)
			{
				return tokenType != LexemType.Chars;
			}
			return false;
		}

		public void Dispose()
		{
			if (tokenSource != null)
			{
				tokenSource.Dispose();
			}
		}
	}
}
