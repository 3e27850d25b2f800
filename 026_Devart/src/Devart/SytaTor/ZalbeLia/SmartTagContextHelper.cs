/*
 * Provides the context detection for smart tags. CreateState builds an identifier stack that
 * creates ComplexIdentifierState entries for the SQL schema. CreateSyntaxContext takes the stack's
 * last state, builds a SmartTagContext from it and works out the cut offset.
 */
using System.Drawing;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.LanguageService;
using Devart.Shell;
using SmartTagSupport;

namespace Devart.SytaTor.ZalbeLia
{
    public class SmartTagContextHelper : ContextHelperBase
    {
        public SmartTagContextHelper(IZalbeLiaController controller, ISchemaObjectNameConverter nameConverter)
            : base(controller, nameConverter)
        {
        }

        public override IContextDetectorState CreateState(ISyntaxSchema syntaxSchema)
        {
            var sqlSyntaxSchema = syntaxSchema as SqlSyntaxSchema;
            // The `as` cast yields null for a schema that is not a SqlSyntaxSchema. The lambda
            // creates a new ComplexIdentifierState with the flag set to true each time it is
            // invoked.
            return new IdentifiersStackState(sqlSyntaxSchema, 
                () => new ComplexIdentifierState(sqlSyntaxSchema, true));
        }

        public override ISyntaxContext CreateSyntaxContext(IContextDetectorState state, Point relativePoint, IDbLanguageService languageService, out Point cutOffset, bool cutToOffset)
        {
            ComplexIdentifierStateBase lastState = ((IdentifiersStackState)state).LastState;
            var context = new SmartTagContext(lastState, relativePoint, languageService.SyntaxSchema as SqlSyntaxSchema, nameConverter);
            // A cut offset is computed only when the context restricts the identifier type and the
            // last state holds tokens; otherwise relativePoint is returned unchanged.
            if (context.AllowedType != IdentifierType.All && lastState.Tokens.Count > 0)
            {
                cutOffset = GetCutOffset(lastState, relativePoint);
                return context;
            }
            cutOffset = relativePoint;
            return context;
        }

        public override bool IncludeStatementBorders => true;

        /// <summary>
        /// Reports a change for any arguments.
        /// </summary>
        public override bool IsContextChanged(ISyntaxContext newSyntax, ICodeContext newCode, ContextStatus status)
        {
            return true;
        }
    }
}
