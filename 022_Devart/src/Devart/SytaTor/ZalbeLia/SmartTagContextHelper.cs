/*
 * Creates the context-detection state and the syntax context used for smart tags, built on a stack
 * of identifier states over the SQL syntax schema.
 */
using System.Drawing;
using Devart.Common;
using Devart.SytaTor;
using Devart.SytaTor.LanguageService;

namespace Devart.SytaTor.ZalbeLia
{
    /// <summary>
    /// Provides all necessary context-related functionality.
    /// </summary>
    public sealed class SmartTagContextHelper : ContextHelperBase
    {
        public SmartTagContextHelper(Devart.Shell.IIocContainer container, IZalbeLiaController controller)
            : base(container, controller)
        {
        }

        public override IContextDetectorState CreateState(ISyntaxSchema syntaxSchema)
        {
            var sqlSchema = syntaxSchema as SqlSyntaxSchema;
            // The factory makes each new stack level a ComplexIdentifierState over the same
            // schema, with the flag set to true.
            return new IdentifiersStackState(sqlSchema, () => new ComplexIdentifierState(sqlSchema, true));
        }

        public override ISyntaxContext CreateSyntaxContext(IContextDetectorState state,
            Point relativePoint, out Point cutOffset, bool cutToOffset)
        {
            // Only the innermost identifier state shapes the context.
            var identifierState = ((IdentifiersStackState)state).LastState;
            var context = new SmartTagSyntaxContext(identifierState, relativePoint,
                (SqlSyntaxSchema)container.Resolve<ISyntaxSchema>(), nameConverter);

            // The cut offset is computed only for non-join contexts that already have tokens; in
            // all other cases the relative point is returned unchanged.
            if (context.AllowedType != AllowedType.join && identifierState.Tokens.Count > 0)
            {
                cutOffset = GetCutOffset(identifierState, relativePoint);
            }
            else
                cutOffset = relativePoint;

            return context;
        }
        #region IsContextChanged methods

        public override bool IncludeStatementBorders
        {
            get { return true; }
        }

        public override bool IsContextChanged(ISyntaxContext newSyntax, ICodeContext newCode, ContextStatus status)
        {
            // Returns true whatever the arguments, so a context change is always reported.
            return true;
        }
        #endregion
    }
}
