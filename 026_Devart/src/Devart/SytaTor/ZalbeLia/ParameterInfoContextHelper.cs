/*
 * Detects and tracks the parameter-info context on top of ContextHelperBase. CreateState provides
 * a CallStackState for the SQL schema. CreateSyntaxContext builds a ParameterInfoContext from the
 * innermost call on that stack, using the call's identifier tokens, the span between its start and
 * end tokens, the caret position and the current parameter index. NeedDetectCodeContext and
 * IsContextChanged compare the new syntax context with the controller's current one, so that
 * moving to another argument of the same call counts as a change.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.Utils;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.Lexer;

namespace Devart.SytaTor.ZalbeLia
{
	/// <summary>
	/// Parameter info context detector
	/// </summary>
	public class ParameterInfoContextHelper : ContextHelperBase
	{
		public ParameterInfoContextHelper(IZalbeLiaController controller,
			Devart.SytaTor.ISchemaObjectNameConverter nameConverter)
            : base(controller, nameConverter)
		{
		}

		/// <summary>
		/// Creates the state.
		/// </summary>
        public override IContextDetectorState CreateState(ISyntaxSchema syntaxSchema)
		{
            // The schema passed in must be a SqlSyntaxSchema for this cast to succeed.
            return new CallStackState((SqlSyntaxSchema)syntaxSchema);
		}

		public override ISyntaxContext CreateSyntaxContext(IContextDetectorState state,
			Point relativePoint, IDbLanguageService languageService, out Point cutOffset, bool cutToOffset )
		{
			// A null top means there is no enclosing call, so the method returns null and
			// cutOffset stays InvalidPoint.
			CallStackItem top = ((CallStackState)state).Peek;
			ISyntaxContext result = null;
			cutOffset = PointExtensions.InvalidPoint;
			if (top != null)
			{
				IList<Tuple<Devart.SytaTor.LanguageService.Lexer.IToken, MemberModifier>> tokens = (top.IdentifierState.LastState.Tokens);
				// A missing start or end token falls back to the caret point, so the span stays
				// defined while the call is still incomplete.
				Point prevTokenEnd = 
					(top.StartToken == null ? relativePoint : top.StartToken.End);
				Point nextTokenStart =
					(top.EndToken == null ? relativePoint : top.EndToken.Start);
				result = new ParameterInfoContext(
					tokens, prevTokenEnd, nextTokenStart, relativePoint, 
					top.ParameterIndex, this.nameConverter);
				// The cut offset is the context's display start, which gives the caller the point
				// where the shown text begins.
				cutOffset = result.DisplayStart;
			}
			return result;
		}

		public override bool NeedDetectCodeContext(ISyntaxContext newSyntax)
		{
			// When there is no new context and no current context either, detection is skipped; in
			// every other case the base class decides.
			if (newSyntax == null)
			{
				if (this.controller.CurrentContext == null ||
					this.controller.CurrentContext.SyntaxContext == null)
				{
					//no need for context detection
					return false;
				}
			}
			return base.NeedDetectCodeContext(newSyntax);
		}

		/// <summary>
		/// True only when both contexts are ParameterInfoContext instances and their parameter
		/// indices differ.
		/// </summary>
		private bool AreDifferentParams(ParameterInfoContext context)
		{
			ParameterInfoContext currentContext = null;
			if (this.controller.CurrentContext != null)
				currentContext = this.controller.CurrentContext.SyntaxContext as ParameterInfoContext;

			return context != null && currentContext != null &&
				context.CurrentParameterIndex != currentContext.CurrentParameterIndex;
		}

		public override bool IsContextChanged(ISyntaxContext newSyntax, ICodeContext newCode, ContextStatus status)
		{
			ISyntaxContext currentContext = (this.controller.CurrentContext == null ?
				null : this.controller.CurrentContext.SyntaxContext);
			// A change is reported when exactly one side is null. When both sides are null, or
			// both are present, a different parameter index also counts as a change. For example,
			// moving the caret from argument 0 to argument 1 returns true without consulting the
			// base; otherwise the base class decides.
			if ((newSyntax != null && currentContext != null) || (newSyntax == null && currentContext == null))
			{
				if (!AreDifferentParams(newSyntax as ParameterInfoContext))
					return base.IsContextChanged(newSyntax, newCode, status);
			}
			return true;
		}

	}
}
