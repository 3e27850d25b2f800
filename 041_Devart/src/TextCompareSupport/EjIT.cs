/*
 * Adapts the SQL tokenizer to the text comparer's lexical parser interface. SqlCodeLexicalParser
 * keeps the IoC container and creates one SqlWrappedParser for each text. The wrapper takes a
 * token stream from the container's ITokenSourceProvider and reports the current token's kind,
 * normalized text and line. The comparer's Options decide which tokens are ignored, lowercased or
 * treated as compound, so Options must be set before the token properties are read if filtering is
 * wanted; with null options every token is Chars and keeps its case.
 */
using System;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.TextComparer;
using Devart.Shell;
using Devart.Shell.LanguageService;
using Devart.Shell.TextCompare;

namespace TextCompareSupport
{
	internal class SqlCodeLexicalParser : CodeLexicalParser
	{
		private IIocContainer container;

		public SqlCodeLexicalParser(IIocContainer container)
		{
			this.container = container;
		}

		public override IWrappedParser CreateLexicalParser(string text)
		{
			return new SqlWrappedParser(this.container, text);
		}
	}

	internal class SqlWrappedParser : IWrappedParser, IDisposable
	{
		private ISqlTokenSource tokenSource;
		private ILexicalParserOptions options;

		internal SqlWrappedParser(IIocContainer container, string text)
		{
			this.tokenSource = container.Resolve<ITokenSourceProvider>().GetTokens(text, false);
			this.tokenSource.Reset();
		}

		LexemType IWrappedParser.TokenType => GetTokenType(((IWrappedParser) this).Options, ((ICodeToken)this.tokenSource.CurrentToken).Type);

		/// <summary>
		/// Normalization uses the type computed above: with IgnoreCase off, a Chars token keeps its
		/// case while an Ignore token is lowercased.
		/// </summary>
		string IWrappedParser.Token => NormalizeToken(((IWrappedParser) this).Options, true, ((ICodeToken)this.tokenSource.CurrentToken).Text, ((IWrappedParser) this).TokenType);

		int IWrappedParser.Line => this.tokenSource.CurrentToken.End.Y;

		bool IWrappedParser.IsCompoundToken => IsCompound(((IWrappedParser) this).Options, ((IWrappedParser) this).TokenType);

		ILexicalParserOptions IWrappedParser.Options
		{
			get
			{
				return this.options;
			}
			set
			{
				this.options = value;
			}
		}

		bool IWrappedParser.NextToken()
		{
			// Stops both when the source has no more tokens and when the new current token is the
			// end marker, so the end marker itself is never exposed as a token.
			return this.tokenSource.NextToken() && !this.tokenSource.CurrentToken.IsEof;
		}

		private static LexemType GetTokenType(ILexicalParserOptions parserOptions, int tokenType)
		{
			if (parserOptions is CodeLexicalParserOptions)
			{
				CodeLexicalParserOptions codeLexicalParserOptions = parserOptions as CodeLexicalParserOptions;
				// Only these two cases yield Ignore; every other token, including any read with
				// null or non-code options, comes back as Chars.
				if (codeLexicalParserOptions.IgnoreSpaces && tokenType == 12)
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

		private static string NormalizeToken(ILexicalParserOptions parserOptions, bool allowLowerCase, string token, LexemType lexemType)
		{
			if (!ShouldLowerCase(parserOptions, allowLowerCase, lexemType))
			{
				return token;
			}
			return token.ToLower();
		}

		private static bool IsCompound(ILexicalParserOptions parserOptions, LexemType lexemType)
		{
			return parserOptions is CodeLexicalParserOptions && ((parserOptions as CodeLexicalParserOptions).SymbolComparison == SymbolComparisonType.SymbolsTags && (lexemType == LexemType.Chars || lexemType == LexemType.Number || lexemType == LexemType.Directive));
		}

		private static bool ShouldLowerCase(ILexicalParserOptions parserOptions, bool allowLowerCase, LexemType lexemType)
		{
			return (parserOptions != null && parserOptions.IgnoreCase) || (lexemType != LexemType.String && lexemType != LexemType.Chars);
		}

		public void Dispose()
		{
			if (this.tokenSource != null)
			{
				((IDisposable)this.tokenSource).Dispose();
			}
		}
	}
}
