/*
 * Builds the smart-tag syntax context from the identifier stack found at the caret. CreateState
 * supplies an identifier-stack state whose entries are complex identifier states, and
 * CreateSyntaxContext takes the last of them, wraps it in a FullNameSmartTagContext and picks a
 * cut offset. IsContextChanged reports a change on every call.
 */
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.ZalbeLia.Core.SyntaxContexts;
using System.Drawing;
using Devart.Shell;
using Devart.SytaTor.ZalbeLia.Core.Features.Common;
using Devart.SytaTor.ZalbeLia.Core.ContextDetection;
using Devart.SytaTor.ZalbeLia.Core.Internal;

namespace Devart.SytaTor.ZalbeLia.Core.Features.SmartTag
{
    public sealed class SmartTagContextHelper : ContextHelperBase
    {
        public SmartTagContextHelper(IIocContainer container)
            : base(container)
        {

        }

        public override IContextDetectorState CreateState(ISyntaxSchema syntaxSchema)
        {
            var schema = syntaxSchema as SqlSyntaxSchema;
            return new IdentifiersStackState(schema, () => new ComplexIdentifierState(schema, true));
        }

        protected override ISyntaxContext CreateSyntaxContext(IContextDetectorState state, Point relativePoint, out Point cutOffset)
        {
            // The cast needs a state built by CreateState.
            var complexState = ((IdentifiersStackState)state).LastState;
            var smartTagContext = new FullNameSmartTagContext(complexState, relativePoint, (SqlSyntaxSchema)container.Resolve<ISyntaxSchema>(), nameConverter);
            // GetCutOffset is used only when the context is not limited to ColumnOrTable and the
            // last identifier has tokens; otherwise the caret point itself is the cut offset.
            cutOffset = smartTagContext.AllowedType != SmartTagAllowedType.ColumnOrTable && complexState.Tokens.Count > 0
                ? GetCutOffset(complexState, relativePoint) : relativePoint;

            return smartTagContext;
        }

        public override bool IsContextChanged(ISyntaxContext newSyntax, ICodeContext newCode, ContextStatus status)
        {
            return true;
        }
    }
}
