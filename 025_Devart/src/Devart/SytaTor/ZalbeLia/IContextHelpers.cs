/*
 * Supplies default behaviour for the steps a context helper takes when refreshing editor context;
 * subclasses must supply the detector state. The default decisions compare the new caret position
 * and statement span, or the new syntax start, against the controller's CurrentContext. They
 * therefore always ask for detection when there is no current context. UpdateContextResult pairs a
 * context with a flag saying whether it changed.
 */
using System;
using System.Drawing;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.Lexer;
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia
{
    public class UpdateContextResult
    {
        public UpdateContextResult(bool contextChanged, EntireContext context)
        {
            ContextChanged = contextChanged;
            Context = context;
        }
        
        public bool ContextChanged { get; private set; }

        public EntireContext Context { get; private set; }
    }

    public abstract class ContextHelperBase : IContextHelper
    {
        protected IZalbeLiaController controller;
        protected ISchemaObjectNameConverter nameConverter;

        public ContextHelperBase(IZalbeLiaController controller, Devart.SytaTor.ISchemaObjectNameConverter nameConverter)
        {
            this.controller = controller;
            this.nameConverter = nameConverter;
        }

        public abstract IContextDetectorState CreateState(ISyntaxSchema syntaxSchema);

        /// <summary>
        /// Returns the start of the first token of the complex identifier. It falls back to
        /// relativePoint when there are no tokens or that token is null.
        /// </summary>
        protected Point GetCutOffset(ComplexIdentifierStateBase complexState, Point relativePoint)
        {
            var tokens = complexState.Tokens;
            if (tokens == null || tokens.Count <= 0)
                return relativePoint;

            var token = tokens[0].Item1;
            if (token != null)
                return token.Start;

            return relativePoint;
        }

        public virtual bool NeedCutTextToPosition
        {
            get
            {
                return false;
            }
        }

        public virtual bool IncludeStatementBorders
        {
            get
            {
                return false;
            }
        }

        public virtual bool GetTokenAfterEnd
        {
            get
            {
                return false;
            }
        }

        public virtual bool PreUpdateCheck(Point position)
        {
            return true;
        }

        public virtual EntireContext CreateCustomContext(Point position, IZalbeLiaEnvironmentDescriptor environment)
        {
            return null;
        }

        /// <summary>
        /// Two null spans count as equal, while one null and one non-null do not. Otherwise the
        /// four edges are compared one by one.
        /// </summary>
        private bool SpansEquals(TextSpan span1, TextSpan span2)
        {
            return (span1 == null && span2 == null) || 
                ((span1 != null && span2 != null) && 
                (span1.Bottom == span2.Bottom && span1.Top == span2.Top && span1.Right == span2.Right && span1.Left == span2.Left));
        }

        /// <summary>
        /// Asks for syntax detection when no context exists yet, the position moved, or the
        /// statement span differs from the stored one.
        /// </summary>
        public virtual bool NeedDetectSyntaxContext(TextSpan span, Point position)
        {
            return controller.CurrentContext == null || controller.CurrentContext.Position != position || !SpansEquals(controller.CurrentContext.StatementSpan, span);
        }

        public virtual ISyntaxContext CreateSyntaxContext(IContextDetectorState state, Point relativePoint, IToken afterEnd, IDbLanguageService languageService, out Point cutOffset, bool cutToOffset)
        {   
            // The afterEnd token is dropped here, so only an override of this overload can make
            // use of it.
            return CreateSyntaxContext(state, relativePoint, languageService, out cutOffset, cutToOffset);
        }

        public virtual ISyntaxContext CreateSyntaxContext(IContextDetectorState state, Point relativePoint, IDbLanguageService languageService, out Point cutOffset, bool cutToOffset)
        {
            // By default no syntax context is produced and the cut offset is empty.
            cutOffset = Point.Empty;
            return null;
        }

        public virtual bool NeedDetectCodeContext(ISyntaxContext newSyntax)
        {
            // False for a null syntax; otherwise true unless the current syntax context starts
            // exactly where the new one does.
            return newSyntax != null && ((controller.CurrentContext == null) || (controller.CurrentContext.SyntaxContext == null) || (controller.CurrentContext.SyntaxContext.Start != newSyntax.Start));
        }

        public virtual bool IsContextChanged(ISyntaxContext newSyntax, ICodeContext newCode, ContextStatus status)
        {
            // Only the CodeContextUpdated status counts as a change; the new syntax and code
            // contexts are not inspected.
            return status == ContextStatus.CodeContextUpdated;
        }

        public virtual void CheckContextSuppressed(IToken token, IToken previousToken, RelativePosition caretPosition)
        {
        }

        /// <summary>
        /// Not virtual: the code context is reset exactly when no syntax context was found.
        /// </summary>
        public bool ResetCodeContext(ISyntaxContext newSyntax)
        {
            return newSyntax == null;
        }
    }
}
