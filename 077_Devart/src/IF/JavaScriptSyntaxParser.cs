/*
 * Creates a syntax parser whose lexer loads the JavaScript scheme from a manifest resource in the
 * SyntaxEdit assembly during construction.
 */
using System.IO;
using VelneNo.Syntax.Lexer;

namespace IF
{
    internal class JavaScriptSyntaxParser : YFw
    {
        public JavaScriptSyntaxParser()
        {
            UVD.Lexer = new Lexer();
            using (StreamReader reader = new StreamReader(typeof(VelneNo.Editor.SyntaxEdit).Assembly.GetManifestResourceStream("TextEditor.SyntaxSchemes.java_script.xml")))
            {
                UVD.Lexer.Scheme.LoadStream(reader);
            }
        }
    }
}
