/*
 * Builds the member-list syntax context at the caret unless the caret sits in a comment or string.
 * CheckContextSuppressed records that case in contextDetected, and the next CreateSyntaxContext
 * then returns null and clears the flag. For the check to take effect, it must run before
 * CreateSyntaxContext. Otherwise the last identifier state on the stack gives the cut offset and
 * the new MemberListContext.
 */
using Devart.SytaTor.ZalbeLia;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.LanguageService;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.Lexer;

namespace Devart.SytaTor.ZalbeLia
{
	public class MemberListContextHelper : ContextHelperBase
	{
		/// <summary>
		/// True when the caret was found in a comment or string; it suppresses only the next
		/// CreateSyntaxContext call.
		/// </summary>
		private bool contextDetected;

		public MemberListContextHelper(IIocContainer container, IZalbeLiaController controller) : base(container, controller) { }

		#region Override methods
		public override bool NeedCutTextToPosition
		{
			// Throws InvalidCastException if the controller is not a MemberListController.
			get { return ((MemberListController)controller).IsSelectionExists; }
		}
		public override bool GetTokenAfterEnd
		{
			get { return true; }
		}

		public override IContextDetectorState CreateState(ISyntaxSchema syntaxSchema)
		{
			var idSchema = (SqlSyntaxSchema)syntaxSchema;
			return new IdentifiersStackState(idSchema, () => new ComplexIdentifierState(idSchema));
		}

		public override ISyntaxContext CreateSyntaxContext(IContextDetectorState state, System.Drawing.Point relativePoint,
																												IToken afterEnd, out System.Drawing.Point cutOffset,
																												bool cutToOffset)
		{
			try
			{
				// The out parameter is set first, so the suppressed path returns Point.Empty.
				cutOffset = System.Drawing.Point.Empty;
				if (contextDetected)
				{
					return null;
				}

				var identifierState = ((IdentifiersStackState)state).LastState;

				cutOffset = GetCutOffset(identifierState, relativePoint);

				return new MemberListContext(identifierState, relativePoint, afterEnd, nameConverter, cutToOffset);
			}
			finally
			{
				// Cleared even when the cast above throws, so a stale flag never suppresses a
				// later call.
				contextDetected = false;
			}
		}

		public override void CheckContextSuppressed(IToken token, IToken previous, RelativePosition caretPosition)
		{
			contextDetected = InCommentOrString(token, previous, caretPosition);
		}
		#endregion

		#region Context helper methods
		bool InCommentOrString(IToken token, IToken previous, RelativePosition caretPosition)
		{
			if (caretPosition == RelativePosition.OnToken)
			{
				if (TokenInfo.IsComment(token.Type) || IsString(token))
					return true;
			}
			// At end of input the previous token decides: an incomplete comment or string, or a
			// token of type 10 with the caret at its end, suppresses the list. The method returns
			// here either way.
			if (token.Type == Antlr.Runtime.Token.EOF && previous != null)
			{
				if (!previous.IsComplete)
				{
					if (TokenInfo.IsComment(previous.Type) || IsString(previous))
						return true;
				}
				if (previous.Type == 10 && caretPosition == RelativePosition.OnTokenEnd)
					return true;
				return false;
			}
			if (token.Type == 10 && caretPosition == RelativePosition.OnTokenEnd)
				return true;
			if (caretPosition == RelativePosition.OnToken)
			{
				if (IsString(token) || TokenInfo.IsComment(token.Type))
				{
					return true;
				}
			}
			return (IsString(token) || token.Type == 44) &&
						 caretPosition == RelativePosition.OnToken;
		}

		private bool IsString(IToken token)
		{
			// A token counts as a string when TokenInfo reports it as one or when its type is 18.
			return TokenInfo.IsString(token.Type) || token.Type == 18;
		}

		#endregion
	}
}
