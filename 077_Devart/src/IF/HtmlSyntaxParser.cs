/*
 * Creates a syntax parser whose lexer loads the HTML scheme from a manifest resource in the
 * SyntaxEdit assembly during construction.
 */
using System.IO;
using VelneNo.Syntax.Lexer;

namespace IF
{
    internal class HtmlSyntaxParser : YFw
    {
        public HtmlSyntaxParser()
        {
            UVD.Lexer = new Lexer();
            using (StreamReader reader = new StreamReader(typeof(VelneNo.Editor.SyntaxEdit).Assembly.GetManifestResourceStream("TextEditor.SyntaxSchemes.html.xml")))
            {
                UVD.Lexer.Scheme.LoadStream(reader);
            }
        }
    }
}
