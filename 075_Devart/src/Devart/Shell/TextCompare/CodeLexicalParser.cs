/*
 * Turns source text into one LexemsString per line, using a language tokenizer that a subclass
 * supplies through CreateLexicalParser. When no tokenizer is supplied, it falls back to the plain
 * text parsing of the base class. Parse walks the tokens and collects lexems for the current line.
 * It hands each finished line to AddStringToLines, which can collapse comment-only or blank lines
 * to a single whitespace lexem when the options ask to ignore them. Lines that hold no tokens are
 * filled with empty entries, so the list index keeps matching the line number.
 */
using System.Collections.Generic;
using Devart.Shell.Compare;
using Devart.Shell.Interfaces;

namespace Devart.Shell.TextCompare {

    /// <summary>
    /// Wrapper for lexical parser in programming language : Parses input text into LexemString collection
    /// </summary>
    public abstract class CodeLexicalParser : TextLexicalParser {
        #region abstract

        /// <summary>
        /// Returns null when no tokenizer is available for this text; Parse then uses the base text
        /// parsing instead.
        /// </summary>
        public abstract IWrappedParser CreateLexicalParser(string text);
        
        #endregion

        public override List<LexemsString>  Parse(string text) {
            // CreateOptions below yields the CodeLexicalParserOptions needed here, and any other
            // options type is rejected.
            CodeLexicalParserOptions parserOptions = Options as CodeLexicalParserOptions;
            if (parserOptions == null) {
                throw new System.InvalidOperationException("Options should conform to CodeLexicalParserOptions.");
            }
            IWrappedParser parser = null;
            try {
                bool wordComporison = parserOptions.SymbolComparison == SymbolComparisonType.Word;
                parser = CreateLexicalParser(text);
                if (parser != null) {
                    parser.Options = Options;
                }
                // Without a tokenizer the whole text goes to the base class, and the finally block
                // has nothing to dispose.
                if (parser == null) {
                    return base.Parse(text);
                }

                List<LexemsString> lines = new List<LexemsString>();
                int lastLine = -1;
                List<LexemItem> lexemList  = null;
                                        
                bool isIncludedFile = false;
                while (parser.NextToken()) {
                    if (lastLine != parser.Line) {
                        AddStringToLines(lines, lexemList, parserOptions);
                        lexemList = null;                        
                        int diffLine = parser.Line - lastLine - 1;
                        while (diffLine-- > 0) {
                            lines.Add(new LexemsString(new LexemItem[] { }));
                        }
                    }
                    if (lexemList == null) {
                        lexemList = new List<LexemItem>();
                        // The region flag is reset only when a new line starts collecting lexems.
                        isIncludedFile = false;
                    }
                    
                    LexemType type = parser.TokenType;
                    // Once a Region token appears on a line, that token and every later token on
                    // the same line are typed as Region. This lets AddStringToLines replace the
                    // whole line when comments are ignored.
                    if (isIncludedFile) {
                        type = LexemType.Region;
                    }
                    if (type == LexemType.Region) {
                        isIncludedFile = true;
                    }
                    // Compound tokens stay whole. Other tokens are split into words in word mode,
                    // or into single characters otherwise.
                    if (parser.IsCompoundToken) {
                        lexemList.Add(new LexemItem(parser.Token, type));
                    } else if (wordComporison) {
                        ParseStringByWords(parser.Token, lexemList, type);
                    } else {                        
                        string st = parser.Token;
                        for (int i = 0; i < st.Length; i++) {
                            char c = st[i];
                            // A NUL character becomes the Eof lexem only if it would be the first
                            // lexem of the line; otherwise it is dropped. Whitespace characters
                            // are typed Ignore when IgnoreSpaces is set.
                            if (c == '\0') {
                                if (lexemList.Count == 0) {
                                    lexemList.Add(LexemItem.Eof);
                                }
                            } else {
                                lexemList.Add(new LexemItem(c, parserOptions.IgnoreSpaces && char.IsWhiteSpace(c) ? LexemType.Ignore : type));
                            }
                        }
                    }
                    lastLine = parser.Line;
                }
                AddStringToLines(lines, lexemList, parserOptions);
                lexemList = null;                        
                int diffLine2 = parser.Line - lastLine;
                while (diffLine2-- > 0) {
                    lines.Add(new LexemsString(new LexemItem[] { }));
                }                
                return lines;
            } finally {
                // The tokenizer is disposed on every exit path once it was created, including
                // exceptions thrown while reading tokens.
                if (parser != null) {
                    parser.Dispose();
                }
            }
        }

        /// <summary>
        /// Appends lexemList as one line after applying the ignore options. A null list, which only
        /// occurs before the first token, adds nothing, and an empty list adds an empty line.
        /// </summary>
        void AddStringToLines(List<LexemsString> lines, List<LexemItem> lexemList, CodeLexicalParserOptions parserOptions) {
            if (lexemList == null) {
                return;
            }
            // With IgnoreComments set, any Region lexem reduces the whole line to one whitespace
            // lexem. The line keeps its slot while its content is replaced.
            if (parserOptions.IgnoreComments) {
                bool containRegion = false;
                foreach(LexemItem li in lexemList) {
                    if (li.Type == LexemType.Region) {
                        containRegion = true;
                        break;
                    }
                }
                if (containRegion) {
                    lines.Add(new LexemsString(new LexemItem[] { new LexemItem(' ', LexemType.Whitespace) }));
                    return;
                }                        
            }
            if (lexemList.Count > 0) {
                LexemItem li = lexemList[lexemList.Count - 1];
                // When the line ends with an Ignore lexem, the scan goes backwards. Ignore lexems
                // are passed over, whitespace lexems are retyped as Whitespace in place, and the
                // first other lexem stops the scan and keeps the line. If only ignorable content
                // was found and both IgnoreComments and IgnoreSpaces are set, the line collapses
                // to a single whitespace lexem.
                if (li.Type == LexemType.Ignore) {
                    bool remove = true;
                    for (int i = lexemList.Count - 2; i >= 0; i--) {
                        li = lexemList[i];
                        if (li.Type == LexemType.Ignore) {
                            continue;
                        }
                        if (lexemList[i].IsWhitespace) {
                            lexemList[i] = new LexemItem(lexemList[i], LexemType.Whitespace);
                            continue;
                        }
                        remove = false;
                        break;
                    }                                
                    if (remove && parserOptions.IgnoreComments && parserOptions.IgnoreSpaces) {                            
                        lines.Add(new LexemsString(new LexemItem[] { new LexemItem(' ', LexemType.Whitespace) }));
                        return;
                    }                            
                }
            }                
            lines.Add(new LexemsString(lexemList.ToArray()));
        }

        /// <summary>
        /// Supplies the options type that Parse requires.
        /// </summary>
        protected override ILexicalParserOptions CreateOptions() {
            return new CodeLexicalParserOptions();
        }
    }
}
