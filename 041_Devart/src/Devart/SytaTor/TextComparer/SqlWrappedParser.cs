/*
 * Adapts a SQL token source to IWrappedParser so a comparer can walk tokens one at a time.
 * NextToken advances the source, and the other members describe the current token, with its type
 * mapped to a LexemType. Case, comment and space handling all read the Options object.
 */
using System;
using Devart;
using Devart.SytaTor;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.TextComparer;
using Devart.Shell;
using Devart.Shell.LanguageService;

namespace Devart.SytaTor.TextComparer
{
internal class SqlWrappedParser : IWrappedParser, IDisposable
{
	private readonly ISqlTokenSource tokenSource;

	private readonly ISyntaxSchema syntaxSchema;

	private ILexicalParserOptions options;

	LexemType IWrappedParser.TokenType => this.GetTokenType();

	string IWrappedParser.Token
	{
		get
		{
			// Lowercasing under IgnoreCase makes tokens that differ only in case compare equal.
			// Options is read here without a null check, so it must be assigned before Token is
			// read.
			if (!this.IsIgnoreCase())
			{
				return ((ICodeToken)this.tokenSource.CurrentToken).Text;
			}
			return ((ICodeToken)this.tokenSource.CurrentToken).Text.ToLower();
		}
	}

	int IWrappedParser.StartLine => this.tokenSource.CurrentToken.Start.Y;

	int IWrappedParser.EndLine => this.tokenSource.CurrentToken.End.Y;

	bool IWrappedParser.IsCompoundToken => this.IsCompound(this.GetTokenType());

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

	internal SqlWrappedParser(ISqlTokenSource tokenSource)
	{
		this.tokenSource = tokenSource;
		ILanguageService service = ServiceManager.GetService<ILanguageService>();
		syntaxSchema = service.SyntaxSchema;
	}

	/// <summary>
	/// Returns false both when the source runs out and when it lands on its end-of-file token, so
	/// callers never see that token as current.
	/// </summary>
	bool IWrappedParser.NextToken()
	{
		if (!tokenSource.NextToken() || tokenSource.CurrentToken.IsEof)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Checks run in this order and the first match wins, so a type the schema counts as both
	/// identifier and keyword is reported as Identifier.
	/// </summary>
	private LexemType GetTokenType()
	{
		int tokenType = ((ICodeToken)tokenSource.CurrentToken).Type;
		if (TokenInfo.IsComment(tokenType))
		{
			return this.IsIgnoreComments() ? LexemType.Ignore : LexemType.Comment;
		}
		if (TokenInfo.IsNumber(tokenType))
		{
			return LexemType.Number;
		}
		if (TokenInfo.IsString(tokenType))
		{
			return LexemType.String;
		}
		if (syntaxSchema.IsIdentifier(tokenType, false, false))
		{
			return LexemType.Identifier;
		}
		if (syntaxSchema.IsKeyword(tokenType))
		{
			return LexemType.Keyword;
		}
		if (tokenType == 13)
		{
			return this.IsIgnoreSpaces() ? LexemType.Ignore : LexemType.Chars;
		}
		return LexemType.Chars;
	}

	/// <summary>
	/// With FullWordDetection this returns true for LexemType's zero value, Number and Directive.
	/// Otherwise it returns false, including when options is null or not a
	/// CodeLexicalParserOptions.
	/// </summary>
	private bool IsCompound(LexemType lexemType)
	{
		CodeLexicalParserOptions codeLexicalParserOptions = options as CodeLexicalParserOptions;
		if (codeLexicalParserOptions != null && SymbolComparisonType.FullWordDetection == codeLexicalParserOptions.SymbolComparison)
		{
			if (lexemType != 0 && lexemType != LexemType.Number)
			{
				return lexemType == LexemType.Directive;
			}
			return true;
		}
		return false;
	}

	private bool IsIgnoreCase()
	{
		return this.options.IgnoreCase;
	}

	private bool IsIgnoreComments()
	{
		return this.options is CodeLexicalParserOptions && ((CodeLexicalParserOptions)this.options).IgnoreComments;
	}

	private bool IsIgnoreSpaces()
	{
		return this.options is CodeLexicalParserOptions && ((CodeLexicalParserOptions)this.options).IgnoreSpaces;
	}

	public void Dispose()
	{
		((IDisposable)this.tokenSource).Dispose();
	}
}
}
