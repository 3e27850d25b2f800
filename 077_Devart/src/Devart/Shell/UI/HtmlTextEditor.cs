/*
 * Sets up editors that differ in lexer setup: the HTML editor uses an HtmlParser, while the JSON
 * editor uses a generic lexer whose colour scheme is loaded from an embedded resource matching the
 * dark or light visual style and reloaded when the default style changes.
 */
using VelneNo.Editor;
using VelneNo.Editor.TextSource;
using VelneNo.Syntax;

namespace Devart.Shell.UI
{
    internal class HtmlTextEditor : TextEditor
    {
        public HtmlTextEditor(IDocumentView doc)
            : base(doc)
        {
            _editor.Lexer = new HtmlParser();
        }
    }

    internal class JsonTextEditor : TextEditorBase
    {
        public JsonTextEditor(IDocumentView doc)
            : base(doc)
        {
            _editor.Lexer = new VelneNo.Syntax.Lexer.Lexer();
            RestoreSyntaxColors(ServiceManager.TryGetService<IVisualStyleService>());
        }

        protected override void OnDefaultStyleChanged(IVisualStyleService visualStyleService)
        {
            RestoreSyntaxColors(visualStyleService);
            // The scheme is reloaded before the base reacts to the style change.
            base.OnDefaultStyleChanged(visualStyleService);
        }

        private void RestoreSyntaxColors(IVisualStyleService visualStyleService)
        {
            if (_editor == null || visualStyleService == null)
                return;

            // Scheme files are resources of the assembly containing SyntaxEdit; a missing resource
            // makes the StreamReader constructor throw.
            var schemeName = visualStyleService.IsDark ? "TextEditor.SyntaxSchemes.json_dark.xml" : "TextEditor.SyntaxSchemes.json_light.xml";

            using (var stream = new System.IO.StreamReader(typeof(SyntaxEdit).Assembly.GetManifestResourceStream(schemeName)))
            {
                ((IImport)_editor.Lexer.Scheme).LoadStream(stream);
            }
        }
    }
}
