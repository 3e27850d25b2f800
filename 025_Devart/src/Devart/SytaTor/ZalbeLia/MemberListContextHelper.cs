/*
 * Builds the member-list completion context at the caret and can suppress it inside comments,
 * strings and certain token positions. CheckContextSuppressed stores its verdict in a flag that
 * the next CreateSyntaxContext reads and then clears. So the check must run just before creation,
 * and a verdict applies to one creation only.
 */
namespace Devart.SytaTor.ZalbeLia {
	using System;
	using System.Drawing;

	using Devart.SytaTor.LanguageService;
	using Devart.SytaTor.LanguageService.Lexer;
	using Devart.Shell.LanguageService;
    using Devart.Shell.LanguageService.SupportClasses;

	public class MemberListContextHelper : ContextHelperBase {

		/// <summary>
		/// Set by CheckContextSuppressed and reset in the finally block of CreateSyntaxContext.
		/// </summary>
		private bool contextSuppressed;

		public MemberListContextHelper(IZalbeLiaController controller, ISchemaObjectNameConverter nameConverter)
			: base(controller, nameConverter) {
		}


		public override bool NeedCutTextToPosition {
			// Casts the controller to MemberListController; any other controller type throws
			// InvalidCastException here.
			get { return ((MemberListController)controller).IsSelectionExists; }
		}

		public override bool GetTokenAfterEnd {
			get { return true; }
		}

		/// <summary>
		/// Expects an SqlSyntaxSchema; the factory lambda creates a fresh ComplexIdentifierState
		/// for each new stack level.
		/// </summary>
		public override IContextDetectorState CreateState(ISyntaxSchema syntaxSchema) {
			var sqlSchema = (SqlSyntaxSchema)syntaxSchema;
			return new IdentifiersStackState(sqlSchema, () => new ComplexIdentifierState(sqlSchema));
		}

		public override ISyntaxContext CreateSyntaxContext(
				IContextDetectorState state, 
				Point relativePoint, 
				IToken afterEnd, 
				IDbLanguageService languageService, 
				out Point cutOffset, 
				bool cutToOffset) {
			try {
				// Assigned first so the out parameter is set even when the method returns null for
				// a suppressed context.
				cutOffset = Point.Empty;
				if (contextSuppressed)
					return null;

				// The cast assumes the state came from CreateState; the context is built from the
				// innermost identifier state.
				var complexState = ((IdentifiersStackState)state).LastState;
				cutOffset = GetCutOffset(complexState, relativePoint);
				return new MemberListContext(complexState, relativePoint, afterEnd, nameConverter, cutToOffset);
			}
			finally {
				// Runs even if a cast throws, so a stale suppression never carries over to the
				// next request.
				this.contextSuppressed = false;
			}
		}

		public override void CheckContextSuppressed(IToken token, IToken previous, RelativePosition caretPosition) {
			contextSuppressed = IsContextSuppressed(token, previous, caretPosition);
		}

		/// <summary>
		/// With the caret on a comment or string token, the result is true. At end of input the
		/// decision rests only on the previous token. That token counts when it is an unfinished
		/// comment or string, or type 9 with the caret at its end, and the method then returns
		/// early. Otherwise type 9 at its end, and a string or type 41 under the caret, also
		/// suppress.
		/// </summary>
		bool IsContextSuppressed(IToken token, IToken previous, RelativePosition caretPosition) {
			if (caretPosition == RelativePosition.OnToken) {
				int type = token.Type;
				if (TokenInfo.IsComment(type) || IsString(token))
					return true;
			}
			if (token.Type == Antlr.Runtime.Token.EOF && previous != null) {
				if (!previous.IsComplete) {
					int type = previous.Type;
					if (TokenInfo.IsComment(type) || IsString(previous))
						return true;
				}
				if (previous.Type == 9 && caretPosition == RelativePosition.OnTokenEnd) {
					return true;
				}
				return false;
			}
			if (token.Type == 9 && caretPosition == RelativePosition.OnTokenEnd) {
				return true;
			}
			if (caretPosition == RelativePosition.OnToken) {
				if (IsString(token) || TokenInfo.IsComment(token.Type)) {
					return true;
				}
			}
			if ((IsString(token) || token.Type == 41) && caretPosition == RelativePosition.OnToken) {
				return true;
			}
			return false;
		}


		/// <summary>
		/// Counts token type 16 as a string in addition to the types that TokenInfo.IsString
		/// accepts.
		/// </summary>
		bool IsString(IToken token) {
			return TokenInfo.IsString(token.Type) || token.Type == 16; 
		}
	}

}
