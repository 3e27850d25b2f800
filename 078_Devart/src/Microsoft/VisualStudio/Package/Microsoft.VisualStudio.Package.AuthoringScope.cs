namespace Microsoft.VisualStudio.Package
{
    using Microsoft.VisualStudio;
    using Microsoft.VisualStudio.TextManager.Interop;

    /// <summary>
    /// Authoring scope manager
    /// </summary>
    public abstract class AuthoringScope
    {
        // Methods
        protected AuthoringScope()
        {
        }

        /// <summary>
        /// When provided with a valid span, returns a tooltip that will be presented to the user in the IDE.
        /// </summary>
        /// <returns>tip</returns>
        public abstract string GetDataTipText(int line, int col, out TextSpan span);

        /// <summary>
        /// Gets a list of declarations.
        /// </summary>
        /// <param name="view">The text buffer.</param>
        /// <param name="line">The line.</param>
        /// <param name="col">The column.</param>
        /// <param name="info">The token description in the given line.</param>
        /// <param name="reason">Parse reason.</param>
        /// <returns>If succeeded Declarations(encapsulates a list of declarations) else null.</returns>
        public abstract Declarations GetDeclarations(IVsTextView view, int line, int col, TokenInfo info, ParseReason reason);

        /// <summary>
        /// return tabbable methods for the line and column in the file.
        /// This method is used to support the other VS features like:
        /// - Drop down combo box on to of the code window(right side panel).
        /// - Tab options to move from one method to the other.
        /// - Clicking on a method name from the right side panel put the cursor on the correct line in the code window
        /// </summary>
        public abstract Methods GetMethods(int line, int col, string name);

        /// <summary>
        /// The IDE will call this when definition for a symbol is requested.
        /// </summary>
        /// <returns>whatever symbol value is desired, "" is acceptable.</returns>
        public abstract string Goto(VSConstants.VSStd97CmdID cmd, IVsTextView textView, int line, int col, out TextSpan span);
    }
}
