/*
 * JSON text editor whose highlighting scheme, dark or light, follows the current visual style and
 * is loaded again whenever the default style changes.
 */
using System.IO;
using VelneNo.Editor;
using VelneNo.Syntax;

namespace Devart.Shell
{
    internal class JsonEditor : TextEditorBase
    {
        public JsonEditor()
        {
            syntaxEdit.Lexer = new VelneNo.Syntax.Lexer.Lexer();

            UpdateHighlighting(ServiceManager.TryGetService<IVisualStyleService>());
        }

        protected override void OnDefaultStyleChanged(IVisualStyleService visualStyleService)
        {
            // The scheme is reloaded before the base class handles the style change.
            UpdateHighlighting(visualStyleService);
            base.OnDefaultStyleChanged(visualStyleService);
        }

        private void UpdateHighlighting(IVisualStyleService visualStyleService)
        {
            if (syntaxEdit == null || visualStyleService == null)
                return;

            // For example, a dark style loads "TextEditor.SyntaxSchemes.json_dark.xml" from the
            // assembly that contains SyntaxEdit.
            var manifestResNamePostfix = visualStyleService.IsDark ? "dark" : "light";
            string manifestResStreamName = "TextEditor.SyntaxSchemes.json_" + manifestResNamePostfix + ".xml";
            var resourceStream = typeof(SyntaxEdit).Assembly.GetManifestResourceStream(manifestResStreamName);
            // The scheme is read from the resource stream straight into the lexer's scheme.
            using (var stream = new StreamReader(resourceStream))
            {
                ((IImport)syntaxEdit.Lexer.Scheme).LoadStream(stream);
            }
        }
    }
}
