/*
 * XML editor whose lexer is replaced by an HTML parser.
 */
using VelneNo.Syntax;

namespace Devart.Shell
{
    internal class HtmlEditor : XmlEditor
    {
        public HtmlEditor()
            : base()
        {
            syntaxEdit.Lexer = new HtmlParser();
        }
    }
}
