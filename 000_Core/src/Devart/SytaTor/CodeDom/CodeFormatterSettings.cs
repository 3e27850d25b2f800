using System.Drawing;
using Devart.Shell;

namespace Devart.SytaTor.CodeDom
{
    /// <summary>
    /// How one text is formatted (ICodeFormatter.FormatText): the rule it is parsed from, whether
    /// its syntax is checked, which sides are trimmed, where it starts in the document (its first
    /// line continues at that column) and the caret to trace through the formatting.
    /// </summary>
    public class CodeFormatterSettings
    {
        public CodeFormatterSettings(IIocContainer container, StartParseRule rule)
        {
            Container = container;
            Rule = rule;
            SyntaxCheckEnabled = true;
        }

        public CodeFormatterSettings(IIocContainer container, StartParseRule rule, bool syntaxCheckEnabled)
            : this(container, rule)
        {
            SyntaxCheckEnabled = syntaxCheckEnabled;
        }

        public IIocContainer Container { get; }

        public StartParseRule Rule { get; }

        public bool SyntaxCheckEnabled { get; set; }

        public FormatTrimMode TrimMode { get; set; }

        public Point StartPosition { get; private set; }

        public int StartColumn { get; private set; }

        /// <summary>The caret's place in the text; the formatter moves it with the text it stands in.</summary>
        public Point CaretPosition { get; set; }

        public bool TraceCaretPosition { get; set; }

        /// <summary>Leaves the words' text case as it is.</summary>
        public bool SkipFormatCase { get; set; }

        public void SetStartPosition(Point position, int column)
        {
            StartPosition = position;
            StartColumn = column;
        }
    }
}
