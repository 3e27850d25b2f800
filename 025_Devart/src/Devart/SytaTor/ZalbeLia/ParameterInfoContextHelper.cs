/*
 * Adapts context detection for parameter info, keeping call-stack state and building the syntax
 * context from the innermost open call. CreateState supplies the CallStackState that the detector
 * fills. CreateSyntaxContext reads the top of that stack and builds a ParameterInfoContext
 * covering the text between the call's start and end tokens. It reports that context's
 * DisplayStart as the cut offset. IsContextChanged and NeedDetectCodeContext compare against the
 * controller's current context, so a move to another argument counts as a change even when the
 * base comparison would not.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.Lexer;
using Devart.SytaTor.LanguageService.Parsing;
using Devart.Shell.Common;

namespace Devart.SytaTor.ZalbeLia
{
    public class ParameterInfoContextHelper : ContextHelperBase
    {
        #region .ctor & overrides

        public ParameterInfoContextHelper(IZalbeLiaController controller, ISchemaObjectNameConverter nameConverter)
            : base(controller, nameConverter)
        { }

        public override IContextDetectorState CreateState(ISyntaxSchema syntaxSchema)
        {
            // The schema is cast, so this helper works only with a SqlSyntaxSchema.
            return new CallStackState((SqlSyntaxSchema)syntaxSchema);
        }

        public override ISyntaxContext CreateSyntaxContext(IContextDetectorState state, Point relativePoint,
          Devart.SytaTor.IDbLanguageService languageService, out Point cutOffset, bool cutToOffset)
        {
            // Peek gives the innermost open call; when it is null the method returns null and
            // cutOffset stays InvalidPoint.
            CallStackItem call = ((CallStackState)state).Peek;
            ISyntaxContext sCtx = null;
            cutOffset = PointExtensions.InvalidPoint;
            if (call != null)
            {
                IList<Tuple<IToken, MemberModifier>> items = call.IdentifierState.LastState.Tokens;
                // A missing start or end token, for instance in a call whose closing parenthesis
                // is not typed yet, falls back to the caret position.
                Point startPos = call.StartToken == null ? relativePoint : call.StartToken.End;
                Point endPos = call.EndToken == null ? relativePoint : call.EndToken.Start;

                sCtx = new ParameterInfoContext(items, startPos, endPos, relativePoint, call.ParameterIndex, nameConverter);
                cutOffset = sCtx.DisplayStart;
            }

            return sCtx;
        }

        public override bool NeedDetectCodeContext(ISyntaxContext newSyntax)
        {
            // With no new syntax and none currently shown there is nothing to refresh, so
            // detection is skipped.
            if (newSyntax == null && (controller.CurrentContext == null || controller.CurrentContext.SyntaxContext == null))
                return false;

            return base.NeedDetectCodeContext(newSyntax);
        }

        #endregion
        #region Private methods

        /// <summary>
        /// True only when both contexts are ParameterInfoContext and their indices differ, e.g. 0
        /// before typing a comma and 1 after it.
        /// </summary>
        private bool IsParameterIndexChanged(ParameterInfoContext newSyntax)
        {
            ParameterInfoContext currentSyntax = (controller.CurrentContext != null ? controller.CurrentContext.SyntaxContext : null) as ParameterInfoContext;

            return newSyntax != null && currentSyntax != null &&
                newSyntax.CurrentParameterIndex != currentSyntax.CurrentParameterIndex;
        }

        #endregion

        public override bool IsContextChanged(ISyntaxContext newSyntax, Devart.SytaTor.ICodeContext newCode, ContextStatus status)
        {
            ISyntaxContext currentSyntax = controller.CurrentContext == null ? null : controller.CurrentContext.SyntaxContext;

            // A context that appears or disappears is always a change.
            if ((newSyntax == null && currentSyntax != null) ||
                (newSyntax != null && currentSyntax == null))
                return true;

            // Checked before the base comparison so that an argument move alone still triggers a
            // refresh.
            if (IsParameterIndexChanged(newSyntax as ParameterInfoContext))
                return true;

            return base.IsContextChanged(newSyntax, newCode, status);
        }
    }
}
