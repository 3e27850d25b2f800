/*
 * Turns text into one LexemsString per line, using either one token per character or word tokens
 * plus one token per non-word character. The options come from CreateOptions on first use and must
 * be TextLexicalParserOptions; otherwise Parse and the helpers throw. Case folding lowercases each
 * line before it is split into tokens, and IgnoreSpaces gives whitespace tokens the type Ignore,
 * so both settings act on the tokens themselves.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Devart.Shell.TextCompare
{
    public class TextLexicalParser : ILexicalParser
    {
        /// <summary>
        /// Created lazily by Options through the overridable CreateOptions.
        /// </summary>
        private ILexicalParserOptions options;

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual ILexicalParserOptions CreateOptions()
        {
            return new TextLexicalParserOptions();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void ParseStringByWords(string text, IList<LexemItem> lexems, LexemType lexemType)
        {
            var parserOptions = this.Options as TextLexicalParserOptions;
            if (parserOptions == null)
            {
                throw new InvalidOperationException("Options should conform to TextLexicalParserOptions.");
            }

            // wordStart is -1 outside a word, and otherwise the index where the current run of
            // letters, digits and underscores began. Example: "ab+c" yields the word "ab", the
            // character '+' and the word "c".
            var wordStart = -1;
            for (var i = 0; i < text.Length; i++)
            {
                if (Char.IsLetterOrDigit(text[i]) || text[i] == '_')
                {
                    if (wordStart == -1)
                    {
                        wordStart = i;
                    }
                }
                else
                {
                    if (wordStart != -1)
                    {
                        AddLexemsSafely(lexems, text.Substring(wordStart, i - wordStart), lexemType);
                        wordStart = -1;
                    }
                    // A '\0' produces no token, except an Eof marker when the list is still empty.
                    // The list belongs to the caller, so one that already holds tokens gets no
                    // marker.
                    if (text[i] != '\0')
                    {
                        lexems.Add(CreateLexemItemByChar(text[i], parserOptions, lexemType));
                    }
                    else
                    {
                        if (lexems.Count == 0)
                        {
                            lexems.Add(LexemItem.Eof);
                        }
                    }
                }
            }
            // Flushes a word that runs to the end of the line.
            if (wordStart != -1)
            {
                AddLexemsSafely(lexems, text.Substring(wordStart), lexemType);
                wordStart = -1;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void AddLexemsSafely(IList<LexemItem> lexems, string word, LexemType lexemType)
        {
            // Cuts a word into pieces of at most 65535 characters, the most a LexemItem can hold.
            // Example: a 70000-character word adds a 65535-character piece, then a 4465-character
            // piece.
            var currentVolume = 0;
            while (true)
            {
                if (word.Length <= currentVolume + UInt16.MaxValue)
                {
                    if (currentVolume > 0)
                    {
                        word = word.Substring(currentVolume, word.Length - currentVolume);
                    }
                    lexems.Add(new LexemItem(word, lexemType));
                    break;
                }
                lexems.Add(new LexemItem(word.Substring(currentVolume, UInt16.MaxValue), lexemType));
                currentVolume += UInt16.MaxValue;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private LexemsString CreateStringByChars(string text)
        {
            var collection = new List<LexemItem>();
            var parserOptions = this.Options as TextLexicalParserOptions;
            if (parserOptions == null)
            {
                throw new InvalidOperationException("Options should conform to TextLexicalParserOptions.");
            }

            for (var i = 0; i < text.Length; i++)
            {
                // Uses the same '\0' rule on a fresh list, so an Eof marker appears only when
                // every character before the '\0' was also '\0'.
                if (text[i] != '\0')
                {
                    collection.Add(CreateLexemItemByChar(text[i], parserOptions, LexemType.Chars));
                }
                else
                {
                    if (collection.Count == 0)
                    {
                        collection.Add(LexemItem.Eof);
                    }
                }
            }
            return new LexemsString(collection.ToArray());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private LexemsString CreateStringByWords(string text)
        {
            var collection = new List<LexemItem>();
            // Word tokens get the type Chars, the same type as character tokens.
            ParseStringByWords(text, collection, LexemType.Chars);
            return new LexemsString(collection.ToArray());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private LexemItem CreateLexemItemByChar(char value, TextLexicalParserOptions parserOptions, LexemType lexemType)
        {
            // Giving whitespace the type Ignore also changes its hash, so it no longer equals the
            // same character under another type.
            return new LexemItem(value,
                parserOptions.IgnoreSpaces && Char.IsWhiteSpace(value) ? LexemType.Ignore : lexemType);
        }

        public ILexicalParserOptions Options
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (options == null)
                {
                    options = CreateOptions();
                }
                return options;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual List<LexemsString> Parse(string text)
        {
            var parserOptions = this.Options as TextLexicalParserOptions;
            if (parserOptions == null)
            {
                throw new InvalidOperationException("Options should conform to TextLexicalParserOptions.");
            }

            var result = new List<LexemsString>();
            var stringReader = new LineReader(text);
            string textLine = null;

            // LineReader yields a trailing empty line after a final break, so "a\n" parses to two
            // LexemsString values, the second with no tokens.
            while ((textLine = stringReader.ReadLine()) != null)
            {
                if (parserOptions.IgnoreCase)
                {
                    textLine = textLine.ToLowerInvariant();
                }

                // Length and Symbols both split the line by character. Any other value adds
                // nothing for the line.
                switch (parserOptions.SymbolComparison)
                {
                    case SymbolComparisonType.Length:
                    case SymbolComparisonType.Symbols:
                        result.Add(CreateStringByChars(textLine));
                        break;
                    case SymbolComparisonType.Words:
                        result.Add(CreateStringByWords(textLine));
                        break;
                }
            }

            return result;
        }
    }
}
