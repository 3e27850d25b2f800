/*
 * Quick info setup for SQL: CreateState builds an identifier-stack detector state, and
 * CreateSyntaxContext turns that state's last identifier into a quick info syntax context placed
 * at the given point.
 */
using System.Drawing;
using Devart.SytaTor;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.ZalbeLia.Core.ContextDetection;
using Devart.SytaTor.ZalbeLia.Core.SyntaxContexts;
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia.Core.Features.QuickInfo
{
    public class QuickInfoContextHelper : ContextHelperBase
    {
        public QuickInfoContextHelper(IIocContainer container)
            : base(container)
        {
        }

        public override IContextDetectorState CreateState(ISyntaxSchema syntaxSchema)
        {
            SqlSyntaxSchema schema = syntaxSchema as SqlSyntaxSchema;
            // The schema is cast with as, so a schema of another type reaches both states as null;
            // the factory builds a new look-ahead identifier state each time it is invoked.
            return new IdentifiersStackState(schema, () => new LookAheadComplexIdentifierState(schema));
        }

        protected override ISyntaxContext CreateSyntaxContext(IContextDetectorState state, Point relativePoint, out Point cutOffset)
        {
            // The hard cast expects the state made by CreateState and throws InvalidCastException
            // for any other state type.
            ComplexIdentifierStateBase complexIdentifierStateBase = ((IdentifiersStackState)state).LastState;
            cutOffset = GetCutOffset(complexIdentifierStateBase, relativePoint);
            // If the last state is not a look-ahead identifier state, the as cast passes null to
            // the context.
            return new global::Devart.SytaTor.ZalbeLia.Core.Features.ParameterInfo.QuickInfoSyntaxContext(
                complexIdentifierStateBase as LookAheadComplexIdentifierState,
                (SqlSyntaxSchema)Devart.Shell.IocContainerExtentions.Resolve<ISyntaxSchema>(this.container), nameConverter, relativePoint);
        }

        /// <summary>
        /// Always true, so every check counts as a changed context whatever the inputs or status.
        /// </summary>
        public override bool IsContextChanged(ISyntaxContext newSyntax, ICodeContext newCode, ContextStatus status)
        {
            return true;
        }
    }
}
