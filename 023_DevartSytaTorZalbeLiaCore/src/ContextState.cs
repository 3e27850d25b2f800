using System.Collections.Generic;
using System.Drawing;
using Devart.SytaTor.ZalbeLia.Core.ContextDetection;
using Devart.SytaTor.LanguageService.Lexer;
using Devart.SytaTor.ZalbeLia.Core.Features.Highlight;
using Devart.Shell;
using Devart.Shell.LanguageService;
using Devart.SytaTor.LanguageService;

namespace Devart.SytaTor.ZalbeLia.Core
{
	/// <summary>
	/// Analyze tokens and responsible for update the evidence
	/// </summary>
	internal sealed class ContextState : IContextDetectorState
	{
		#region Fields

		private const int IdentifierTokenType = 15;
		private const int StringTokenType = 18;
		private const int VariableTokenType = 22;
		/// <summary>
		/// Same numeric value as StringTokenType; it is passed to GetSignifierString, not compared
		/// with token types.
		/// </summary>
		private const int SignifierPrefixTokenType = 18;
		private const int SignifierSuffixTokenType = 17;

		private readonly int mergeKeywordNo;
		private readonly IHighlightBlocksContainer highlightBlocksContainer;
		private readonly ISchemaObjectNameConverter schemaObjectNameConverter;
		private readonly SqlSyntaxSchema syntaxSchema;
		private string text;
		private IToken openBracket;
		private readonly List<IToken> containingTokens = new List<IToken>(2);
		private HighlightType evidence;

		#endregion Fields

		#region Constructors

		/// <summary>
		/// Creates an instance of <see cref="ContextState"/>
		/// </summary>
		/// <param name="container">Container of best patterns of highlighting</param>
		public ContextState(IIocContainer container)
		{
			this.highlightBlocksContainer = container.Resolve<IHighlightBlocksContainer>();
			this.schemaObjectNameConverter = container.Resolve<ISchemaObjectNameConverter>();
			this.syntaxSchema = (SqlSyntaxSchema)container.Resolve<ISyntaxSchema>();
			this.mergeKeywordNo = this.syntaxSchema.GetTokenNumber("merge");
		}

		#endregion Constructors

		#region Properties

		/// <summary>
		/// Evidence - the information that describing what parts of the document need to be colored.
		/// For example:
		/// 1) selected identifier need coloring it's occurrencies;
		/// 2) selected keyword need pairs coloring;
		/// 3) selected parenthesis need brackets coloring.
		/// </summary>
		public HighlightType Evidence
		{
			get { return this.evidence; }

			private set { this.evidence = value; }
		}

		/// <summary>
		/// selected identifier that need it's occurrencies coloring
		/// </summary>
		public string Text
		{
			get { return this.text; }

			private set { this.text = value; }
		}

		/// <summary>
		/// All containing tokens by selecting token in code editor 
		/// </summary>
		public IEnumerable<IToken> Tokens => this.containingTokens;

		#endregion Properties

		#region Methods

		/// <summary>
		/// Update evidence of selected code node
		/// </summary>
		/// <param name="token">Selected </param>
		/// <param name="relativePosition">Cursor position</param>
		/// <param name="currentPoint">Point of cursor</param>
		/// <returns>true - if the cursor is outside the token or at its end, false otherwise</returns>
		public bool Update(IToken token, RelativePosition relativePosition, Point currentPoint)
		{
			// The first token seen is remembered, so an INSERT or MERGE at the start can enable
			// value highlighting for every later token.
			this.openBracket = this.openBracket ?? token;

			// The token is still remembered as the first one when the caret is outside it.
			if (!IsCorrectPosition(relativePosition))
				return true;

			if (IsPatternOccurrencesToken(((ICodeToken)token).Type))
			{
				this.Evidence |= HighlightType.Occurrences;
				this.Text = GetText(token);
			}

			if (this.syntaxSchema.IsKeyword(((ICodeToken)token).Type))
			{
				this.Evidence |= HighlightType.SyntaxPairs;
			}

			if (this.IsPatternBracketsToken(((ICodeToken)token).Type, relativePosition))
			{
				this.Evidence |= HighlightType.Brackets;
			}

			if (((ICodeToken)this.openBracket)?.Type == this.syntaxSchema.InsertToken ||
				((ICodeToken)this.openBracket)?.Type == this.mergeKeywordNo)
			{
				this.Evidence |= HighlightType.InsertValues;
			}

			this.containingTokens.Add(token);

			// True asks the caller to stop, since the caret sits at the end of this token and
			// there is nothing more to look at.
			return relativePosition == RelativePosition.OnTokenEnd;
		}

		public void UpdateOnWhitespace(IToken token, RelativePosition relativePosition)
		{
		}

		/// <summary>
		/// If selected token need it's occurrencies coloring
		/// </summary>
		/// <param name="type"></param>
		/// <returns>True if it need coloring, false otherwise</returns>
		private bool IsPatternOccurrencesToken(int type)
		{
			switch (type)
			{
				case IdentifierTokenType:
				case StringTokenType:
				case 20:
				case 21:
				case VariableTokenType:
				case 27:
					return true;

				default:
					// Non-reserved keywords that start no highlight block behave like names, so
					// their occurrences are highlighted.
					return this.syntaxSchema.IsKeyword(type) 
					       && !this.syntaxSchema.IsReserved(type) 
					       && this.highlightBlocksContainer.GetContainingItems(type).IsNullOrEmpty();
			}
		}

		/// <summary>
		/// Check if <see cref="token"/> is parenthesis
		/// </summary>
		/// <param name="type">Token Type</param>
		/// <param name="relativePosition">Cursor position</param>
		/// <returns></returns>
		private bool IsPatternBracketsToken(int type, RelativePosition relativePosition)
		{
			// A bracket counts only when the caret is outside the pair: before an opening bracket
			// or after a closing one.
			return
				(this.syntaxSchema.IsOpenParenthesis(type) && relativePosition == RelativePosition.OnTokenStart)
				||
				(this.syntaxSchema.IsCloseParenthesis(type) && relativePosition == RelativePosition.OnTokenEnd);
		}

		/// <summary>
		/// Strips one signifier prefix and one suffix if present; for example, a one-character
		/// prefix on a five-character variable leaves four characters.
		/// </summary>
		private string ClearSignifier(string tokenText)
		{
			string signifier = this.syntaxSchema.GetSignifierString(SignifierPrefixTokenType);

			if (!string.IsNullOrEmpty(signifier) && tokenText.StartsWith(signifier))
			{
				tokenText = tokenText.Substring(signifier.Length, tokenText.Length - signifier.Length);
			}

			signifier = this.syntaxSchema.GetSignifierString(SignifierSuffixTokenType);

			if (!string.IsNullOrEmpty(signifier) && tokenText.EndsWith(signifier))
			{
				tokenText = tokenText.Substring(0, tokenText.Length - signifier.Length);
			}

			return tokenText;
		}

		/// <summary>
		/// Produces the text that occurrence matching compares against: quotes removed from strings
		/// and identifiers, signifiers removed from variables.
		/// </summary>
		private string GetText(IToken token)
		{
			switch (((ICodeToken)token).Type)
			{
				case StringTokenType:
				case IdentifierTokenType:
					return this.schemaObjectNameConverter.ClearQuotes(((ICodeToken)token).Text);

				case VariableTokenType:
					return this.ClearSignifier(((ICodeToken)token).Text);

				default:
					return ((ICodeToken)token).Text;
			}
		}

		private bool IsCorrectPosition(RelativePosition relativePosition)
		{
			return
				relativePosition == RelativePosition.OnTokenStart ||
				relativePosition == RelativePosition.OnToken ||
				relativePosition == RelativePosition.OnTokenEnd;
		}

		#endregion Methods
	}
}
