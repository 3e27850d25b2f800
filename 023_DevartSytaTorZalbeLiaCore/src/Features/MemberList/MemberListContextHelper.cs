/*
 * Adapts context detection for the member list. CheckContextSuppressed must run before
 * CreateSyntaxContext: it records whether the caret sits where no list should appear, and the next
 * CreateSyntaxContext then returns null and clears the flag, so each suppression covers one call.
 * Otherwise the context is built from the last complex identifier state on the identifier stack.
 */
using System.Drawing;
using Devart.SytaTor.ZalbeLia.Core.ContextDetection;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.Lexer;
using Devart.SytaTor.ZalbeLia.Core.SyntaxContexts;
using Devart.SytaTor.Utils;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.LanguageService;

namespace Devart.SytaTor.ZalbeLia.Core.Features.MemberList
{
	public class MemberListContextHelper : ContextHelperBase
	{
		private const int LparenTokenType = 11;
		private const int PlaceholderTokenType = 19;
		private const int BrCloseTokenType = 35;

		private bool contextSuppressed;
		private readonly bool isSelectionExists;

		public MemberListContextHelper(IIocContainer container, bool isSelectionExists) : base(container)
		{
			this.isSelectionExists = isSelectionExists;
		}

		public override bool NeedCutTextToPosition
		{
			get { return isSelectionExists; }
		}

		public override bool GetTokenAfterEnd
		{
			get { return true; }
		}

		public override IContextDetectorState CreateState(ISyntaxSchema syntaxSchema)
		{
			// The cast targets the SqlSyntaxSchema of the LanguageService namespace; each
			// identifier on the stack gets its own ComplexIdentifierState from the factory.
			var schema = (Devart.SytaTor.LanguageService.SqlSyntaxSchema)syntaxSchema;
			return new IdentifiersStackState(schema, () => new ComplexIdentifierState(schema));
		}

		public override ISyntaxContext CreateSyntaxContext(IContextDetectorState state, Point relativePoint,
			IToken afterEnd, out Point cutOffset)
		{
			try
			{
				// The out offset is assigned before the suppression check so it is set even when
				// null is returned.
				cutOffset = Point.Empty;
				if (contextSuppressed)
				{
					return null;
				}
				var complexState = ((IdentifiersStackState)state).LastState;
				cutOffset = GetCutOffset(complexState, relativePoint);
				return new MemberListContext(complexState, relativePoint, afterEnd, nameConverter);
			}
			finally
			{
				// Resetting in finally keeps the flag from leaking into later calls, even if
				// building the context throws.
				contextSuppressed = false;
			}
		}

		public override void CheckContextSuppressed(IToken token, IToken previous,
			RelativePosition caretPosition)
		{
			contextSuppressed = IsSuppressContext(token, previous, caretPosition);
		}

		/// <summary>
		/// Suppresses when the caret is on a comment, string, placeholder or BrCloseTokenType
		/// token, or at the end of an LparenTokenType token. At end of input the previous token
		/// decides: an incomplete comment, string or placeholder suppresses, as does an
		/// LparenTokenType ending at the caret; anything else allows the list.
		/// </summary>
		private bool IsSuppressContext(IToken current, IToken previous, RelativePosition caretPosition)
		{
			if (caretPosition == RelativePosition.OnToken)
			{
				if (TokenInfo.IsComment(current.Type) ||
				    IsStringOrPlaceHolder(current))
				{
					return true;
				}
			}

			if (current.Type == Antlr.Runtime.Token.EOF && previous != null)
			{
				if (!previous.IsComplete)
				{
					if (TokenInfo.IsComment(previous.Type) ||
					    IsStringOrPlaceHolder(previous))
					{
						return true;
					}
				}
				if (previous.Type == LparenTokenType && caretPosition == RelativePosition.OnTokenEnd)
				{
					return true;
				}

				return false;
			}

			if (current.Type == LparenTokenType && caretPosition == RelativePosition.OnTokenEnd)
			{
				return true;
			}

			if (caretPosition == RelativePosition.OnToken)
			{
				if (IsStringOrPlaceHolder(current) ||
				    TokenInfo.IsComment(current.Type))
				{
					return true;
				}
			}

			return (IsStringOrPlaceHolder(current) || current.Type == BrCloseTokenType) &&
			       caretPosition == RelativePosition.OnToken;
		}

		private bool IsStringOrPlaceHolder(IToken token)
		{
			return TokenInfo.IsString(token.Type) || token.Type == PlaceholderTokenType;
		}
	}
}
