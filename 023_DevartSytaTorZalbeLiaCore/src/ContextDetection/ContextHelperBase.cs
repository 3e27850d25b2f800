/*
 * Base for context helpers that keeps the IoC container and a schema-object name converter
 * resolved from it, and gives default behaviour that subclasses override. The public
 * CreateSyntaxContext overload ignores the token after the end and forwards to a protected
 * overload, which by default returns null with an empty cut offset. Subclasses must supply
 * CreateState.
 */
using Devart.SytaTor;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.Lexer;
using Devart.SytaTor.ZalbeLia.Core.SyntaxContexts;
using Devart.Shell;
using System.Drawing;

namespace Devart.SytaTor.ZalbeLia.Core.ContextDetection
{
    public abstract class ContextHelperBase : IContextHelper
    {
        protected readonly IIocContainer container;
        protected readonly ISchemaObjectNameConverter nameConverter;

        public abstract IContextDetectorState CreateState(ISyntaxSchema syntaxSchema);

        public ContextHelperBase(IIocContainer container)
        {
            this.container = container;
            nameConverter = container.Resolve<ISchemaObjectNameConverter>();
        }

        /// <summary>
        /// Returns the start of the first token in the complex identifier, so the cut begins where
        /// the identifier does. Falls back to relativePoint when the token list is null or empty,
        /// or when its first token is null.
        /// </summary>
        protected Point GetCutOffset(ComplexIdentifierStateBase complexState, Point relativePoint)
        {
            var schemaIdentifier = complexState.Tokens;

            if (schemaIdentifier != null && schemaIdentifier.Count > 0)
            {
                var token = schemaIdentifier[0].Item1;

                if (token != null)
                {
                    return token.Start;
                }
            }

            return relativePoint;
        }

        public virtual bool NeedCutTextToPosition
        {
            get { return false; }
        }

        public virtual bool GetTokenAfterEnd
        {
            get { return false; }
        }

        public virtual ISyntaxContext CreateSyntaxContext(IContextDetectorState state, Point relativePoint,
                                                            IToken afterEnd, out Point cutOffset)
        {
            return CreateSyntaxContext(state, relativePoint, out cutOffset);
        }

        protected virtual ISyntaxContext CreateSyntaxContext(IContextDetectorState state, Point relativePoint,
                                                             out Point cutOffset)
        {
            cutOffset = Point.Empty;
            return null;
        }

        /// <summary>
        /// By default only a CodeContextUpdated status counts as a change, and the new syntax and
        /// code contexts are not examined.
        /// </summary>
        public virtual bool IsContextChanged(ISyntaxContext newSyntax, ICodeContext newCode, ContextStatus status)
        {
            return status == ContextStatus.CodeContextUpdated;
        }

        public virtual void CheckContextSuppressed(IToken token, IToken previousToken, RelativePosition caretPosition)
        {
        }
    }
}
