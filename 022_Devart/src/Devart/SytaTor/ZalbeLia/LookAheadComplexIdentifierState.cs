/*
 * Identifier state that keeps reading past the caret, so the whole dotted name around it is
 * gathered, and records in FilterIndex which part held the caret. Once the caret is reached, the
 * next token that would reset the parts ends collection instead. If that token is a left
 * parenthesis after an identifier or function, PossibleFunction is set. Numbers are refused, and
 * asterisks are accepted when the QuickInfoTableView feature is available.
 */
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.Lexer;
using Devart.Shell;
using System;
using Devart.SytaTor.ZalbeLia.Core;

namespace Devart.SytaTor.ZalbeLia
{
	public class LookAheadComplexIdentifierState : ComplexIdentifierStateBase
	{
		private bool caretReached;

		/// <summary>
		/// -1 means no collected part holds the caret.
		/// </summary>
		private int filterIndex = -1;

		private bool possibleFunction;

		private static readonly bool tableViewAvailable;

		static LookAheadComplexIdentifierState()
		{
			LookAheadComplexIdentifierState.tableViewAvailable = ServiceManager.Features.IsAvailable("QuickInfoTableView");
		}

		public int FilterIndex
		{
			get
			{
				return this.filterIndex;
			}
		}

		public override bool IsFilterExists
		{
			get
			{
				return this.filterIndex >= 0;
			}
		}

		public bool PossibleFunction
		{
			get
			{
				return this.possibleFunction;
			}
			private set
			{
				this.possibleFunction = value;
			}
		}

		public LookAheadComplexIdentifierState(SqlSyntaxSchema syntaxSchema)
			: base(syntaxSchema)
		{
			this.syntaxSchema = syntaxSchema;
		}

		protected override bool StartCheck(bool isMemberAccess, IToken currentToken, RelativePosition currentPlace)
		{
			if (this.ResetTokensCondition(isMemberAccess, currentToken))
			{
				if (this.caretReached)
				{
					// The parts stay intact here, so the caller can read the full name plus
					// whether a call follows it.
					this.PossibleFunction = (currentToken != null && this.syntaxSchema.LeftParenthesisToken == currentToken.Type && this.LastToken != null && (this.syntaxSchema.IsIdentifier(this.LastToken.Type, true) || this.syntaxSchema.IsFunction(this.LastToken.Type, false)));
					return false;
				}
				this.Tokens.Clear();
			}
			if (currentPlace == RelativePosition.BeforeToken || currentPlace == RelativePosition.OnTokenStart)
			{
				this.caretReached = true;
			}
			// Only end of input stops reading; tokens after the caret continue the chain.
			if (currentToken.Type == Antlr.Runtime.Token.EOF)
			{
				return false;
			}
			return true;
		}

		protected override bool UpdateFilter(bool wordAdded, RelativePosition caretPosition)
		{
			// The part just added under the caret, including at its start, becomes the filter.
			// Returning false means this state never stops the feed there, unlike the base.
			if ((base.UpdateFilter(wordAdded, caretPosition) || caretPosition == RelativePosition.OnTokenStart) && wordAdded)
			{
				this.filterIndex = this.Tokens.Count - 1;
				this.caretReached = true;
			}
			return false;
		}

		protected override bool CanAddToken(IToken token, RelativePosition tokenPosition)
		{
			if (!TokenInfo.IsNumber(token.Type) && base.CanAddToken(token, tokenPosition))
			{
				return true;
			}
			if (LookAheadComplexIdentifierState.tableViewAvailable && this.syntaxSchema.IsAsterisk(token))
			{
				return true;
			}
			return false;
		}
	}
}
