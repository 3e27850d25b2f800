/*
 * Plain setting holders passed to lexical parsers, with no change notification. The base type
 * carries flags for case, spaces, line breaks and comparison granularity, with row comparison as
 * the default. CodeLexicalParserOptions adds IgnoreComments, which starts false, and is the type
 * CodeLexicalParser requires.
 */
namespace Devart.Shell.TextCompare {
    public class TextLexicalParserOptions : ILexicalParserOptions {
        private bool _ignoreCase;
        private bool _ignoreSpaces;
        private bool _ignoreNewLines;
        private SymbolComparisonType _symbolComparison;

        /// <summary>
        /// IgnoreSpaces and IgnoreNewLines keep the field default of false.
        /// </summary>
        public TextLexicalParserOptions() {
            _ignoreCase = false;
            _symbolComparison = SymbolComparisonType.Row;
        }

        #region ILexicalParserOptions Members

        public bool IgnoreCase {
            get { return _ignoreCase; }
            set { _ignoreCase = value; }
        }

        public bool IgnoreSpaces {
            get { return _ignoreSpaces; }
            set { _ignoreSpaces = value; }
        }

        public bool IgnoreNewLines {
            get { return _ignoreNewLines; }
            set { _ignoreNewLines = value; }
        }

        public SymbolComparisonType SymbolComparison {
            get { return _symbolComparison; }
            set { _symbolComparison = value; }
        }

        #endregion        
    }

    public class CodeLexicalParserOptions : TextLexicalParserOptions {
        private bool _ignoreComments;

        public CodeLexicalParserOptions() {
            _ignoreComments = false;
        }

        public bool IgnoreComments {
            get { return _ignoreComments; }
            set { _ignoreComments = value; }
        }
    }
}
