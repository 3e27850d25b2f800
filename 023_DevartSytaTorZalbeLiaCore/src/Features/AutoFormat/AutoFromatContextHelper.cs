using System.Drawing;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.Lexer;
using Devart.SytaTor.ZalbeLia.Core.ContextDetection;
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia.Core.Features.AutoFormat
{
    /// <summary>
    /// Context helper for Auto Format that treats every context as changed.
    /// </summary>
    public class AutoFromatContextHelper : ContextHelperBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AutoFromatContextHelper"/> class.
        /// </summary>
        /// <param name="container">The IoC container.</param>
        public AutoFromatContextHelper(IIocContainer container)
            : base(container)
        {
        }

        /// <summary>
        /// Creates a new context state for Auto Format.
        /// </summary>
        /// <param name="syntaxSchema">The syntax schema for the current SQL.</param>
        /// <returns>A state object that ignores all tokens.</returns>
        public override IContextDetectorState CreateState(ISyntaxSchema syntaxSchema)
        {
            // A fresh state object per call, so no detector state is ever shared or carried
            // between detections.
            return new RebuilderContextDetectorState();
        }

        /// <summary>
        /// Always signals that the context has changed, triggering an update.
        /// </summary>
        /// <param name="newSyntax">The new syntax context.</param>
        /// <param name="newCode">The new code context.</param>
        /// <param name="status">The detection status.</param>
        /// <returns>True, always.</returns>
        public override bool IsContextChanged(ISyntaxContext newSyntax, ICodeContext newCode, ContextStatus status)
        {
            // Returning true unconditionally means Auto Format rebuilds on every detection pass
            // instead of comparing old and new contexts.
            return true;
        }

        /// <summary>
        /// Internal state object that ignores all tokens.
        /// </summary>
        private class RebuilderContextDetectorState : IContextDetectorState
        {
            /// <summary>
            /// Updates with the latest token and relative position.
            /// </summary>
            /// <param name="token">Current token, or null if none.</param>
            /// <param name="relative">Relation to current caret position.</param>
            /// <param name="cursor">Current cursor location.</param>
            /// <returns>Always false.</returns>
            public bool Update(IToken token, RelativePosition relative, Point cursor)
            {
                // Returning false means no token ever changes this state, so detection never
                // records anything through it.
                return false;
            }

            /// <summary>
            /// Handles whitespace or comment tokens (does nothing in this implementation).
            /// </summary>
            /// <param name="token">The whitespace or comment token.</param>
            /// <param name="relative">Position relative to cursor.</param>
            public void UpdateOnWhitespace(IToken token, RelativePosition relative)
            {
            }
        }
    }
}
