/*
 * Turns a substitution match into line and column points through the window host: Start is at the
 * match offset and End at offset plus length. Contains checks a refactor item's reference
 * location, or its declaration location when there is no reference.
 */
using System.Drawing;
using System.Linq;
using Devart.SytaTor.LanguageService.Lexer;

namespace Devart.SytaTor.ZalbeLia.Refactor
{
    public class CodeRefactoringSnippet : CodeSnippet
    {
        CodeRefactorItem item;
        SubstitutionMatch match;
        IZalbeLiaWindowHost host;
		
        public Point Start
        {
            get { return host.OffsetToLineColumn(match.Position); }
        }
        
        public Point End
        {
            get { return host.OffsetToLineColumn(match.Position + match.Length); }
        }

        bool Contains(CodeRefactorItem item, Point position)
        {
            // A Contains result of zero means the position falls inside the span.
            return (item.Reference == null ? (IScriptLocation)item.Declaration.Location : item.Reference.Location).Span.Contains(position) == 0;
        }
    }
}
