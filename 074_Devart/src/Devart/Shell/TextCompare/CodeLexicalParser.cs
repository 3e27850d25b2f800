/*
 * Turns source text into one lexeme string per line for comparison. Tokens come from a
 * language-specific tokenizer that a subclass supplies through CreateLexicalParser. When no
 * tokenizer is returned, parsing falls back to the base text parser. Parse reads tokens in order
 * and groups them by the tokenizer's line number, inserting empty entries for lines that have no
 * tokens. Each token is split into character items or word items, depending on SymbolComparison.
 * AddCurrentLine stores each finished line, collapsing comment-only lines to a single whitespace
 * item when the options say so.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using Devart.Shell.Compare;

namespace Devart.Shell.TextCompare
{
    public abstract class CodeLexicalParser : TextLexicalParser
    {
        /// <summary>
        /// Requires Options to be CodeLexicalParserOptions; the default from CreateOptions meets
        /// this. Whatever the outcome, the tokenizer is disposed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override List<LexemsString> Parse(string text)
        {
            // The code-specific type is required because IgnoreComments is read when each line is
            // stored; any other options type throws instead.
            CodeLexicalParserOptions compareOptions = Options as CodeLexicalParserOptions;
            if (compareOptions == null)
                throw new InvalidOperationException("Options should conform to CodeLexicalParserOptions.");
            // Declared outside the try block so that the finally block can dispose it.
            IWrappedParser parser = null;

            try
            {
                bool wordComparison = (compareOptions.SymbolComparison == SymbolComparisonType.WordComparison);
                // The options are copied onto the tokenizer before the first NextToken call, so it
                // reads tokens with the same settings.
                parser = CreateLexicalParser(text);
                if (parser != null)
                    parser.Options = Options;

                // With no tokenizer for this text, the plain text parsing of the base class is
                // used.
                if (parser == null)
                    return base.Parse(text);

                List<LexemsString> lines = new List<LexemsString>();
                // Set up initial parameters.
                int currentLine = -1;
                // Null means no line is open; a list is created on the first token of each line.
                List<LexemItem> lineItems = null;
                // Once a Region token appears on a line, every later token on that line is retyped
                // as Region. AddCurrentLine can then treat the whole line as a comment.
                bool isRegionLine = false;

                while (parser.NextToken())
                {
                    // New line
                    if (currentLine != parser.Line)
                    {
                        // Stores the line that just ended; on the very first token lineItems is
                        // null, so nothing is added.
                        this.AddCurrentLine(lines, lineItems, compareOptions);
                        lineItems = null;

                        int lineDifference = parser.Line - currentLine - 1;

                        // Skip empty lines.
                        while (lineDifference-- > 0)
                            lines.Add(new LexemsString(new LexemItem[0]));
                    }

                    if (lineItems == null)
                    {
                        lineItems = new List<LexemItem>();
                        isRegionLine = false;
                    }

                    LexemType tokenType = parser.TokenType;

                    // Tokens after a Region token on the same line inherit its type.
                    if (isRegionLine)
                        tokenType = LexemType.Region;

                    if (tokenType == LexemType.Region)
                        isRegionLine = true;

                    // Compound tokens are added as a whole rather than split into characters or
                    // words.
                    if (parser.IsCompoundToken)
                    {
                        AddLexemsSafely(lineItems, parser.Token, tokenType);
                    }
                    else
                    {
                        // Word mode splits the token into word items instead of single characters.
                        if (wordComparison)
                        {
                            // In case of text.
                            ParseStringByWords(parser.Token, lineItems, tokenType);
                        }
                        else
                        {
                            // In case of code.
                            foreach (char c in parser.Token)
                            {
                                // A '\0' character stands for end of input. It becomes an Eof item
                                // only if the line has nothing yet, so an otherwise empty last
                                // line still carries one item.
                                if (c != '\0')
                                {
                                    // With IgnoreSpaces, whitespace characters are typed
                                    // WhiteSpace whatever token they came from.
                                    if (compareOptions.IgnoreSpaces && (Char.IsWhiteSpace(c)))
                                        lineItems.Add(new LexemItem(c, LexemType.WhiteSpace));
                                    else
                                        lineItems.Add(new LexemItem(c, tokenType));
                                }
                                else
                                {
                                    // EOF
                                    if (lineItems.Count == 0)
                                        lineItems.Add(LexemItem.Eof);
                                }
                            }
                        }
                    }

                    // Remembered after the token is handled, so the next token can detect a line
                    // change.
                    currentLine = parser.Line;
                }

                // Stores the last open line, which the loop never closes itself.
                this.AddCurrentLine(lines, lineItems, compareOptions);
                lineItems = null;

                int lineCount = parser.Line - currentLine;

                while (lineCount-- > 0)
                    lines.Add(new LexemsString(new LexemItem[0]));

                return lines;
            }
            finally
            {
                // Disposes the tokenizer even when tokenizing throws.
                if (parser != null)
                    parser.Dispose();
            }
        }

        /// <summary>
        /// Appends one entry for a finished line, or nothing when items is null. Lines holding a
        /// Region item become a single whitespace item when IgnoreComments is set. Lines ending in
        /// an Ignore item are checked backwards, and whitespace before it is retyped in place. E.g.
        /// [space, Ignore, Ignore] with IgnoreComments and IgnoreSpaces becomes one whitespace
        /// item. [a, space, Ignore] keeps its items, but the space is now typed WhiteSpace.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddCurrentLine(List<LexemsString> lines, List<LexemItem> items, CodeLexicalParserOptions compareOptions)
        {
            if (items != null)
            {
                if (compareOptions.IgnoreComments)
                {
                    // Any single Region item is enough to treat the whole line as a comment.
                    bool containsRegion = false;
                    foreach (LexemItem lexem in items)
                    {
                        if (lexem.Type == LexemType.Region)
                        {
                            containsRegion = true;
                            break;
                        }
                    }
                    if (containsRegion)
                    {
                        // For better visual markup add ' ' and make a little highlighting of lines, 
                        // which completely consists from comments.
                        lines.Add(new LexemsString(new LexemItem[] { new LexemItem(' ', LexemType.WhiteSpace) }));
                        return;
                    }
                }
                if (items.Count > 0)
                {
                    LexemItem lastItem = items[items.Count - 1];
                    if (lastItem.Type == LexemType.Ignore)
                    {
                        // Stays true only if every item before the trailing Ignore is either
                        // Ignore or whitespace.
                        bool allCommentsOrSpacesAfterComment = true;
                        for (int i = items.Count - 2; i >= 0; i--)
                        {
                            lastItem = items[i];
                            if (lastItem.Type != LexemType.Ignore)
                            {
                                // Whitespace items are retyped even when the line is later stored
                                // unchanged.
                                if (items[i].IsWhitespace)
                                    items[i] = new LexemItem(items[i], LexemType.WhiteSpace);
                                else
                                {
                                    allCommentsOrSpacesAfterComment = false;
                                    break;
                                }
                            }
                        }
                        // The line collapses only when both comments and spaces are ignored;
                        // otherwise the items, with retyped whitespace, are stored as they are.
                        if (allCommentsOrSpacesAfterComment && compareOptions.IgnoreComments && compareOptions.IgnoreSpaces)
                        {
                            lines.Add(new LexemsString(new LexemItem[] { new LexemItem(' ', LexemType.WhiteSpace) }));
                            return;
                        }
                    }
                }
                // Copies the items into an array, so later changes to the list do not affect the
                // stored line.
                lines.Add(new LexemsString(items.ToArray()));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override ILexicalParserOptions CreateOptions()
        {
            // Returning the code-specific type is what lets Parse pass its options type check by
            // default.
            return new CodeLexicalParserOptions();
        }

        /// <summary>
        /// Returns a tokenizer for the given text, or null to make Parse use plain text parsing.
        /// </summary>
        public abstract IWrappedParser CreateLexicalParser(string text);
    }
}
