/*
 * Connects highlight detection to the shared context-helper base. Each detection gets a fresh
 * HighlightContextDetectorState, and the finished state's type, text and tokens are copied into a
 * HighlightContext at the relative point.
 */
using System.Drawing;

using Devart.SytaTor.LanguageService;
using Devart.SytaTor.ZalbeLia.Core.ContextDetection;
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia.Core.Features.Highlight {

    public sealed class HighlightContextHelper : ContextHelperBase {
        public HighlightContextHelper(IIocContainer container)
            : base(container) {
        }

        public override IContextDetectorState CreateState(ISyntaxSchema syntaxSchema) {
            return new HighlightContextDetectorState(container);
        }

        protected override ISyntaxContext CreateSyntaxContext(IContextDetectorState state, Point relativePoint, out Point cutOffset) {
            // The offset equals the relative point itself, so nothing is cut.
            cutOffset = relativePoint;
            // The cast requires the state that CreateState made.
            var decState = (HighlightContextDetectorState)state;
            return new HighlightContext(decState.Type, decState.Text, decState.Tokens, relativePoint);
        }

        /// <summary>
        /// Always true, so every new context counts as changed.
        /// </summary>
        public override bool IsContextChanged(ISyntaxContext newSyntax, ICodeContext newCode, ContextStatus status) {
            return true;
        }
    }
}
