/*
 * Builds quick-info syntax contexts from the identifier-parsing state that a SQL context detector
 * produces. CreateState supplies an identifier stack whose factory creates look-ahead complex
 * identifier states. CreateSyntaxContext later casts that same state back, takes its last
 * identifier state, computes the cut offset from it and wraps it in a QuickInfoContext.
 */
using System.Drawing;
using Devart.SytaTor.LanguageService;
using QuickInfoSupport;

namespace Devart.SytaTor.ZalbeLia
{
    using System.Runtime.CompilerServices;

    public class QuickInfoContextHelper : ContextHelperBase
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public QuickInfoContextHelper(IZalbeLiaController controller, ISchemaObjectNameConverter nameConverter)
            : base(controller, nameConverter)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override IContextDetectorState CreateState(ISyntaxSchema syntaxSchema)
        {
            var sqlSyntaxSchema = syntaxSchema as SqlSyntaxSchema;
            // The factory lambda captures the converted schema, so every nested state created by
            // the stack shares it.
            return new IdentifiersStackState(sqlSyntaxSchema, () => new LookAheadComplexIdentifierState(sqlSyntaxSchema));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override ISyntaxContext CreateSyntaxContext(IContextDetectorState state, Point relativePoint, IDbLanguageService languageService, out Point cutOffset, bool cutToOffset)
        {
            // The state must be the IdentifiersStackState made by CreateState, or this cast
            // throws.
            ComplexIdentifierStateBase lastState = ((IdentifiersStackState)state).LastState;
            cutOffset = GetCutOffset(lastState, relativePoint);
            // If the last state is not a look-ahead state, the context receives null for it.
            return new QuickInfoContext(lastState as LookAheadComplexIdentifierState, languageService.SyntaxSchema as SqlSyntaxSchema, nameConverter, relativePoint);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool IsContextChanged(ISyntaxContext newSyntax, ICodeContext newCode, ContextStatus status)
        {
            // Every call reports a change, so callers never reuse an earlier quick-info context.
            return true;
        }
    }
}
