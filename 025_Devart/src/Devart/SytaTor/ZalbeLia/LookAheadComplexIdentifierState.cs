/*
 * An identifier state for reading past the caret. It keeps collecting name parts after the caret
 * word so the full dotted name is known, and remembers which part the caret was on. Once the caret
 * has passed, it ends at the first word that would start a new identifier. It notes whether that
 * word is an opening parenthesis after an identifier or function name, which suggests a function
 * call. Numbers are never name parts here, while an asterisk is accepted when the
 * QuickInfoTableView feature is registered.
 */
using Antlr.Runtime;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.Lexer;
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia
{
	public class LookAheadComplexIdentifierState : ComplexIdentifierStateBase
	{
		/// <summary>
		/// -1 means no caret part; otherwise this is an index into Tokens. For example, with the
		/// caret on b in a.b.c it becomes 1.
		/// </summary>
		private int filterIndex = -1;
		/// <summary>
		/// Set once the caret is at RelativePosition.None, at the start of a token, or inside the
		/// word just added as the filter.
		/// </summary>
		private bool caretPassed;
		static readonly bool quickInfoTableView;
		
		public LookAheadComplexIdentifierState(SqlSyntaxSchema syntaxSchema)
			: base(syntaxSchema)
		{
			this.syntaxSchema = syntaxSchema;
		}

		static LookAheadComplexIdentifierState()
		{
			quickInfoTableView = ((IIocContainerBuilder)ServiceManager.Container).IsRegistered<IFeature>("QuickInfoTableView");
		}
		
		public int FilterIndex
		{
			get { return filterIndex; }
		}

		public override bool IsFilterExists
		{
			get { return filterIndex >= 0; }
		}

		public bool PossibleFunction { get; private set; }


		protected override bool StartCheck(bool isMemberAccess, IToken currentToken, RelativePosition currentPlace)
		{
			if (ResetTokensCondition(isMemberAccess, currentToken))
			{
				if (caretPassed)
				{
					PossibleFunction = currentToken != null
										&& syntaxSchema.LeftParenthesisToken == currentToken.Type &&
										LastToken != null
										&& (syntaxSchema.IsIdentifier(LastToken.Type, true) ||
											syntaxSchema.IsFunction(LastToken.Type, false));
					return false;
				}
				// Before the caret, a new identifier simply discards the parts collected so far.
				Tokens.Clear();
			}

			if (currentPlace == RelativePosition.None || currentPlace == RelativePosition.OnTokenStart)
				caretPassed = true;

			if (currentToken.Type == Token.EOF)
				return false;

			return true;
		}

		protected override bool UpdateFilter(bool wordAdded, RelativePosition caretPosition)
		{
			// Unlike the base class, this also treats OnTokenStart as the caret word. It always
			// returns false, so Update keeps asking for tokens after the caret.
			if ((base.UpdateFilter(wordAdded, caretPosition) || caretPosition == RelativePosition.OnTokenStart) && wordAdded)
			{
				filterIndex = Tokens.Count - 1;
				caretPassed = true;
			}
			return false;
		}

		protected override bool CanAddToken(IToken token, RelativePosition tokenPosition)
		{
			return (!TokenInfo.IsNumber(token.Type) && base.CanAddToken(token, tokenPosition)) || (quickInfoTableView && syntaxSchema.IsAsterisk(token));
		}
	}
}
