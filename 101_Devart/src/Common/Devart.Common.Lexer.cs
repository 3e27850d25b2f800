/*
 * Breaks SQL text into tokens, taken from one string or from a TextReader read through an 8K-char
 * buffer that is refilled when scanning reaches its end. The private constructor sets default
 * quote, comment and identifier characters, then lets symbol-table entries whose value is a
 * setting key override them. NextToken and PeekToken both call ScanToken, which skips or returns
 * whitespace and comments, then recognizes strings, quoted identifiers, prefixed names, numbers,
 * words looked up in the reserved-word table, and symbols. Each token is scanned from the offsets
 * and line values of the token before it. A mark set by SetMark collects raw text across tokens
 * until ExtractMarkedText returns it.
 */
using System;
using System.Text;
using System.IO;
using System.Collections;
using System.Globalization;

namespace Devart.Common
{
	/// <summary>
	/// Предоставляет возможность выделить токены из SQL-выражения.
	/// </summary>
	internal sealed class Tokenizer
	{
        /// <summary>
        /// Same value the constructor gives nameLength, the longest symbol ScanToken tries to
        /// match.
        /// </summary>
        public const int DefaultNameLength = 3;

        /// <summary>
        /// Buffer size in reader mode. A refill is attempted only when length equals BufferSize, so
        /// a read that returned fewer chars is taken as the end of the stream.
        /// </summary>
        private const int BufferSize = 8 * 1024;
        /// <summary>
        /// U+FFFF, returned by the peek and scan helpers when no char is left. The same char can
        /// also occur in real text, so callers confirm the end with IsEof.
        /// </summary>
        private const char EndChar = unchecked((char) -1);

        /// <summary>
        /// Symbol-table values that mark an entry as a lexer setting rather than a symbol. For such
        /// an entry the key string holds the setting, for example the quote characters.
        /// </summary>
        private const int QuoteCharsKey = 10001;
        private const int IdentifierQuoteKey = 10002;
        private const int AltIdentifierQuoteKey = 10003;
        private const int AltIdentifierCloseKey = 10004;
        private const int LineCommentKey = 10005;
        private const int BlockCommentStartKey = 10006;
        private const int BlockCommentEndKey = 10007;
        private const int PrefixCharKey = 10008;
        private const int CommentExceptionKey = 10009;

        /// <summary>
        /// The whole input in string mode, or only the current buffer in reader mode.
        /// </summary>
        private string text;
        /// <summary>
        /// Count of chars consumed from the start of the input, across buffer refills; token
        /// offsets are built from it.
        /// </summary>
        private int position;
        private TextReader reader;
        private int length;
        /// <summary>
        /// Offset of the next char within text, while length is the count of valid chars in text.
        /// </summary>
        private int index;
        /// <summary>
        /// Offset in text where the current token's text starts; GetTokenText takes the substring
        /// from here.
        /// </summary>
        private int tokenStart;
        /// <summary>
        /// Chars dropped from the end of the token text, 1 when a closing quote must be excluded.
        /// </summary>
        private int trimCount;
        /// <summary>
        /// Buffer offset where marked text starts; -1 means no mark is set.
        /// </summary>
        private int markStart;
        /// <summary>
        /// Collects token text once a refill would discard its start; while null, the text is read
        /// straight from the buffer.
        /// </summary>
        private StringBuilder tokenBuilder;
        /// <summary>
        /// Collects marked text across buffer refills, as tokenBuilder does for a token.
        /// </summary>
        private StringBuilder markBuilder;
        private ParseOptions options;

        /// <summary>
        /// Maps symbol strings to int ids, and also holds the setting entries read by the
        /// constructor.
        /// </summary>
        private Hashtable symbols;
        /// <summary>
        /// Maps upper-cased words to int keyword ids.
        /// </summary>
        private Hashtable reservedWords;
        /// <summary>
        /// Each char opens a string literal closed by the same char.
        /// </summary>
        private char[] quoteChars;
        /// <summary>
        /// identifierQuote opens a quoted identifier closed by itself; altIdentifierQuote opens one
        /// closed by altIdentifierClose.
        /// </summary>
        private char identifierQuote;
        private char altIdentifierQuote;
        private char altIdentifierClose;
        /// <summary>
        /// Char that starts a prefixed name. It stays '\0' unless the symbol table supplies
        /// PrefixCharKey.
        /// </summary>
        private char prefixChar;
        private string[] lineComments;
        private string blockCommentStart;
        private string blockCommentEnd;
        /// <summary>
        /// Text that must not be read as a block comment start even when it begins with one.
        /// </summary>
        private string commentException;
        private string decimalSeparator;
        /// <summary>
        /// Extra chars allowed inside words besides letters, digits and '_'; '\0' marks an unused
        /// slot.
        /// </summary>
        private char identifierChar1;
        private char identifierChar2;
        
        /// <summary>
        /// Longest symbol length tried; ScanToken matches the longest table entry up to this
        /// length.
        /// </summary>
        private int nameLength;

        private Token current;
        private Token previous;
        /// <summary>
        /// Token scanned by PeekToken and not yet consumed by NextToken.
        /// </summary>
        private Token peeked;
        /// <summary>
        /// When set, replaces the symbol-table lookup for symbols.
        /// </summary>
        private TokenResolver resolver;
        /// <summary>
        /// True while a string is scanned under SkipStringValue, so ReadBuf does not save the
        /// string's text.
        /// </summary>
        private bool skipValue = false;
        /// <summary>
        /// Used by IsToken and IsTokenWithoutSkip to compare comment markers and terminators with
        /// CompareOptions.None, which is a culture-sensitive comparison.
        /// </summary>
        private CompareInfo compareInfo;
        /// <summary>
        /// Culture used to change the case of words and prefixed names.
        /// </summary>
        private CultureInfo culture;

        private Tokenizer(Hashtable symbolTable, Hashtable wordTable, ParseOptions parseOptions)
        {
            quoteChars = new char[]{'\''};
            identifierQuote = '"';
            altIdentifierQuote = '"';
            altIdentifierClose = '"';
            lineComments = new string[]{"--"};
            blockCommentStart = "/*";
            blockCommentEnd = "*/";
            commentException = null;
            // The invariant separator is "."; SetDecimalSeparator can change it.
            decimalSeparator = NumberFormatInfo.InvariantInfo.NumberDecimalSeparator;
            identifierChar1 = '$';
            identifierChar2 = '#';
            nameLength = 3;
 
            compareInfo = CultureInfo.CurrentCulture.CompareInfo;
            culture = CultureInfo.CurrentCulture;

            options = parseOptions;
            symbols = symbolTable;
            reservedWords = wordTable;

            // Counts LineComment entries, so the first replaces the default "--" and each later
            // one is appended.
            int n = 0;
            // Set before Reset runs, since Reset leaves markStart as it is and ReadBuf checks it.
            this.markStart = -1;

            foreach (DictionaryEntry entry in symbolTable)
            {
                // Every value in symbolTable must be a boxed int, or this cast throws. Entries
                // with other values are ordinary symbols and are left to ScanToken.
                switch ((int) entry.Value)
                {
                    case QuoteCharsKey:
                    {
                        // The whole key becomes the list of string quote chars, replacing the
                        // default single quote.
                        this.quoteChars = ((string) entry.Key).ToCharArray();
                        break;
                    }
                    case PrefixCharKey:
                    {
                        // Only the first char of the key is used, here and in the other
                        // single-char settings.
                        this.prefixChar = ((string) entry.Key)[0];
                        break;
                    }
                    case IdentifierQuoteKey:
                    {
                        this.identifierQuote = ((string) entry.Key)[0];
                        break;
                    }
                    case AltIdentifierQuoteKey:
                    {
                        this.altIdentifierQuote = ((string) entry.Key)[0];
                        break;
                    }
                    case AltIdentifierCloseKey:
                    {
                        this.altIdentifierClose = ((string) entry.Key)[0];
                        break;
                    }
                    case LineCommentKey:
                    {
                        // The array grows by one each time. Example: entries "--" and "#" give a
                        // one-element array, then a two-element copy. Their order follows
                        // Hashtable enumeration.
                        if ((++n) == 1)
                            this.lineComments = new string[]{entry.Key.ToString()};
                        else
                        {
                            string[] temp = new string[n];
                            this.lineComments.CopyTo(temp, 0);
                            temp[n-1] = entry.Key.ToString();
                            this.lineComments = temp;
                        }
                        break;
                    }
                    case BlockCommentStartKey:
                    {
                        this.blockCommentStart = (string) entry.Key;
                        break;
                    }
                    case BlockCommentEndKey:
                    {
                        this.blockCommentEnd = (string) entry.Key;
                        break;
                    }
                    case CommentExceptionKey:
                    {
                        this.commentException = (string) entry.Key;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Класс инициализируется на указанный 
        /// TextReader.
        /// </summary>
        public Tokenizer(TextReader reader, TokenResolver resolver, Hashtable symbolTable, Hashtable wordTable, ParseOptions parseOptions) : this(symbolTable,wordTable,parseOptions)
        {
            this.reader = reader;
            this.resolver = resolver;
            // With a reader and no text yet, Reset loads the first buffer.
            Reset();
        }

        /// <summary>
        /// Класс инициализируется на указанный 
        /// SQL-текст. 
        /// </summary>
        public Tokenizer(String text, ParseOptions parseOptions) : this(text,SqlDelimiters.Registry,SqlDelimiters.LookupTable,parseOptions)
        {
        }
        /// <summary>
        /// Класс инициализируется на указанный 
        /// SQL-текст. 
        /// </summary>
        public Tokenizer(String text, Hashtable symbolTable, Hashtable wordTable, ParseOptions parseOptions) : this(symbolTable,wordTable,parseOptions)
        {
            // Reset takes length from this string; a null text leaves length 0 and ScanToken
            // returns Token.Null.
            this.text = text;
            Reset();
        }

        /// <summary>
        /// Класс инициализируется на указанный 
        /// TextReader.
        /// </summary>
        public Tokenizer(TextReader reader, ParseOptions parseOptions) : this(reader,SqlDelimiters.Registry,SqlDelimiters.LookupTable,parseOptions)
        {
        }
        
        /// <summary>
        /// Класс инициализируется на указанный 
        /// TextReader.
        /// </summary>
        public Tokenizer(TextReader reader, Hashtable symbolTable, Hashtable wordTable, ParseOptions parseOptions) : this(symbolTable,wordTable,parseOptions)
        {
            this.reader = reader;
            Reset();
        }

        /// <summary>
        /// Возвращает <see cref="System.Globalization.CultureInfo"/> , задающий региональные стандарты конкретного языка (языка и региональных параметров), использующиеся лексическим анализатором.
        /// </summary>
        public CultureInfo GetCulture()
        {
            return this.culture;
        }

        public void SetCulture(CultureInfo value)
        {
            // Both are updated together: culture governs word case, compareInfo the matching of
            // comment markers and terminators.
            this.culture = value;
            this.compareInfo = this.culture.CompareInfo;
        }

        /// <summary>
        /// Сбрасывает состояние лексического анализатора.
        /// </summary>
        public void Reset()
        {
            // Both tokens restart from Token.Empty, so the next scan starts at the Bound of that
            // empty token.
            previous = current = Token.Empty;
            peeked = null;
            index = 0;
            position = 0;
            tokenStart = 0;
            tokenBuilder = null;

            // In reader mode with a buffer already loaded, only the counters are reset: the buffer
            // and length are kept and scanning restarts at index 0 of that buffer.
            if (this.reader != null)
            {
                if(this.text == null)
                {
                    length = 0;
                    ReadBuf();
                }
            }
            else
                length = (this.text == null)? 0 : this.text.Length;
        }

		public Token GetPreviousToken()
		{
            // The token before the current one, updated by NextToken and ReadUntil.
            return previous;
		}

		/// <summary>
		/// Возвращает следующий лексический токен.
		/// </summary>
		public Token NextToken()
		{
            // A peeked token is used as is, so PeekToken followed by NextToken returns the same
            // token without scanning it again.
            previous = current;
            if(peeked != null)
            {
                current = peeked;
                peeked = null;
            }
            else
                current = ScanToken(current);
            return current;
		}
        
        private void ReadBuf()
        {
            // Before discarding the buffer, the unfinished token's text is saved into tokenBuilder
            // unless the token is empty so far, NoText is set or a string value is skipped. In
            // those cases tokenStart becomes 0, the start of the new buffer.
            if(reader == null) return;
            if(tokenBuilder == null)
            {
                if(tokenStart >= index || (options & ParseOptions.NoText) != 0 || skipValue)
                    tokenStart = 0;
                else
                    tokenBuilder = new StringBuilder(text.Substring(tokenStart, index - tokenStart));
            }
            // Marked text is kept the same way: appended to markBuilder if it exists, otherwise
            // copied from markStart into a new one.
            if(markStart >= 0)
            {
                if(markBuilder != null)
                    markBuilder.Append(text, 0, index);
                else
                {
                    if(markStart < index)
                    {
                        markBuilder = new StringBuilder(text.Substring(markStart, index - markStart));
                    }
                    else markStart = 0;
                }
            }
            char[] chars = new char[BufferSize];
            // Unread chars move to the front of the new buffer. Example: length 8192, index 8000
            // gives 192 carried chars and up to 8000 new ones read after them.
            if(index < length)
            {
                // A full buffer with nothing consumed cannot take a refill.
                if(index == 0)
                    throw new ArgumentException("'CharBufferCapacity' to small.");
                length -= index;
                text.CopyTo(index, chars, 0, length);
            }
            else
                length = 0;
            length += reader.ReadBlock(chars, length, (BufferSize - length));
            // The string always has BufferSize chars; only the first length of them are valid.
            this.text = new String(chars);
            index = 0;
        }

        private char PeekScanChar()
        {
            // Refills only when the last read filled the buffer; otherwise the end is reached and
            // EndChar is returned.
            if(index < length)
                return text[index];
            else
            {
                if(length == BufferSize) {
                ReadBuf();
                if(index < length)
                    return text[index];
                }
                return EndChar;
            }
        }

        private char PeekScanChar(int offset)
        {
            // After a refill the chars already consumed are gone and index is 0, so the offset is
            // rebased on index.
            int n = index+offset;
            if(n < length)
                return text[n];
            else
            {
                if(length == BufferSize) {
                    ReadBuf();
                    offset+=index;
                    if(offset < length)
                        return text[offset];
                }
                return EndChar;
            }
        }
        
        private String PeekScanString(int count)
        {
            // Near the end of input the result is shorter than count. Example: 2 chars left and
            // count 3 give a 2-char string.
            if(index + count <= length) return text.Substring(index, count);
            if(length == BufferSize)
                ReadBuf();
            int maxLenth = length - index;
            return (count > maxLenth) ? text.Substring(index, maxLenth) : text.Substring(index,count);
        }

        private char ScanChar()
        {
            // Advances both the buffer offset and the absolute position.
            if(index < length)
            {
                position++;
                return text[index++];
            }
            else
            {
                if(length == BufferSize)
                {
                    ReadBuf();
                    if(index < length)
                    {
                        position++;
                        return text[index++];
                    }
                }
                return EndChar;
            }
        }

        private void SkipScanChar()
        {
            // Like ScanChar, but the char is not returned.
            if(index < length)
            {
                position++;
                index++;
                return;
            }
            else
            {
                if(length == BufferSize)
                {
                    ReadBuf();
                    position++;
                    index++;
                }
            }
        }

        private bool IsEof()
        {
            // True only when no char is left and no refill can bring more.
            if(index < length)
                return false;
            else
            {
                if(length == BufferSize)
                {
                    ReadBuf();
                    return index >= length;
                }
                else return true;
            }
        }

        private bool IsToken(String token)
        {
            // Ensures n chars are in the buffer when possible, then compares them to token with
            // compareInfo; a match is consumed. The first-char test rejects most places without a
            // full compare.
            int n = token.Length;
            if(length - index < n && length == BufferSize)
                ReadBuf();
            if(length - index >= n && text[index] == token[0])
                if(compareInfo.Compare(text, index,n,token, 0, n, CompareOptions.None)  == 0)
                {
                    position+=n;
                    index+=n;
                    return true;
                }
            return false;
        }

        private bool IsTokenWithoutSkip(String token)
        {
            // Same test as IsToken, but nothing is consumed; a null or empty token never matches.
            if(token == null || token.Length == 0)
                return false;
            int n = token.Length;
            if(length - index < n && length == BufferSize)
                ReadBuf();
            if(length - index >= n && text[index] == token[0])
                return compareInfo.Compare(text, index,n,token, 0, n, CompareOptions.None) == 0;
            return false;
        }

        private void SkipScanChar(int count)
        {
            // Skips at most the chars left in the buffer after a refill.
            if(length - index < count && length == BufferSize)
                ReadBuf();
            int n = Math.Min(length - index, count);
            position += n;
            index+=n;
        }

        private String GetTokenText()
        {
            // Text is cut from the buffer unless a refill forced tokenBuilder. Example: for 'abc'
            // without IncludeStringQuotes, tokenStart is after the opening quote, index after the
            // closing one, and trimCount 1 leaves "abc".
            if(tokenBuilder == null)
                if ((options & ParseOptions.NoText) != 0)
                    return null;
                else
                    return text.Substring(tokenStart, index - tokenStart - trimCount);
            else
                return tokenBuilder.ToString(0, tokenBuilder.Length);
        }

        public void SetMark()
        {
            // Converts the current token's Bound into a buffer offset. Example: position 50, Bound
            // 45 and index 30 give markStart 25. A peeked token moves the mark to its End.
            markStart = index - (position - CurrentToken().Bound);
            if(peeked != null)
            {
                markStart = index - (position - peeked.End);
                if(markStart<0)
                {
                    markBuilder = new StringBuilder(peeked.ToString(),0,-markStart,text.Length);
                    markStart = 0;
                }
            }
        }

        public void ClearMark()
        {
            // Only text collected in markBuilder is dropped; marked text then restarts from the
            // start of the buffer. Without a builder nothing changes.
            if(markBuilder != null)
            {
                markBuilder = new StringBuilder(text.Length);
                markStart = 0;
            }
        }
        
        public String ExtractMarkedText(int trim)
        {
            String Result;
            
            // trim drops that many chars from the end. The mark is cleared in both cases.
            if(markBuilder == null) Result = text.Substring(markStart, index - markStart - trim);
            else
            {
                if(index != 0)
                    markBuilder.Append(text.Substring(0, index));
                Result = markBuilder.ToString(0, markBuilder.Length - trim);
                markBuilder = null;
            }
            markStart = -1;
            return Result;
        }
        public String GetTextSince(Token token)
        {
            // Drops the chars scanned after the token's End. Example: position 120 and End 115
            // trim the last 5 chars.
            return ExtractMarkedText(position - token.End);
        }

        /// <summary>
        /// Считывает токен с текущей позиции.
        /// </summary>
        private Token ScanToken(Token token)
        {
            // Without text there is nothing to scan. Line values start from the previous token's
            // OriginOffset and ColumnNumber, and newLine counts line breaks inside this token.
            if(text == null) return Token.Null;
            int lineStart, newLineStart;
            int line;
            int newLine;
            
            char ch;
            bool skipped;

            lineStart = token.OriginOffset;
            line = token.ColumnNumber;
            
            newLineStart = lineStart; newLine = line;

            bool splitLines = (options & ParseOptions.SplitLines) != 0;

            // In string mode the scan restarts at the previous token's Bound, so passing any token
            // rescans from it. A reader cannot seek and continues where it is.
            if(reader == null)
            {
                this.index = position = token.Bound;
            }

            int start = position;
            tokenStart = index;

            trimCount = 0;
            tokenBuilder = null;

            // When the mark sits exactly at the token start, skipped whitespace moves it along, so
            // marked text does not begin with that whitespace.
            bool keepMark = markBuilder == null && markStart == index;

            ch = PeekScanChar();

            // Loops while whitespace or comments were skipped, so runs of them mixed together are
            // passed over in one call.
            do{
                skipped = false;
                // The end of input gives an EndOfFile token with empty text, and the reader is
                // closed.
                if(ch == EndChar)
                {
                    if(IsEof())
                    {
                        if(reader != null)
                            reader.Close();
                        return new LexToken(SqlTokenKind.EndOfFile, "", 0, start, start, lineStart, line, newLineStart, newLine);
                    }
                }
                // Any char up to ' ', control chars included, counts as whitespace.
                if (ch <= ' ')
                {

                    bool skipWhiteSpace = (options & ParseOptions.SkipWhiteSpace)  != 0;
                    do
                    {
                        SkipScanChar();
                        if(IsNewLine(ref ch))
                        {
                            newLineStart=position;newLine++;
                            // With SplitLines a whitespace token ends after a line break followed
                            // by a visible char, even when SkipWhiteSpace is set.
                            if(splitLines && (PeekScanChar() > ' '))
                                return new LexToken(SqlTokenKind.WhiteSpace, GetTokenText(), 0, start, position, lineStart, line, newLineStart, newLine);
                        }
                        if(skipWhiteSpace)
                        {
                            tokenStart = index;
                            if(keepMark) markStart = index;
                        }
                        else
                            if(tokenBuilder != null)
                                tokenBuilder.Append(ch);

                        ch = PeekScanChar();
                        if(ch == EndChar)
                            if(IsEof())
                                break;
                    }while (ch <= ' ');

                    
                    if(skipWhiteSpace) 
                        tokenBuilder = null;
                }

                if(position > start)
                {
                    if((options & ParseOptions.SkipWhiteSpace)  == 0)
                        return new LexToken(SqlTokenKind.WhiteSpace, GetTokenText(), 0, start, position, lineStart, line, newLineStart, newLine);
                    skipped=true;
                    start = position;
                }

                // Line comments are tried in array order; a match runs to the next line break,
                // which is consumed with the comment.
                for(int j = 0; j < lineComments.Length; j++)
                {
                    if(IsToken(lineComments[j]))
                    {
                        bool skipComment = (options & ParseOptions.SkipComments) != 0;
                        skipped=true;
                        if(skipComment)
                            tokenStart = index;
                        else if(tokenBuilder != null) tokenBuilder.Append(lineComments[j]);
                        ch = ScanChar();
                        for(;;)
                        {
                            if(IsNewLine(ref ch))
                            {
                                newLineStart=position;newLine++;
                                if(skipComment)
                                    tokenStart = index;
                                ch = PeekScanChar();
                                break;
                            }
                            ch = ScanChar();
                            if(ch == EndChar && IsEof())
                                break;

                            if(skipComment)
                                tokenStart = index; 
                            else if(tokenBuilder != null) 
                                tokenBuilder.Append(ch);
                        }
                        if(skipComment)
                        {
                            start = position;
                            tokenBuilder = null;
                        }
                        else
                            return new LexToken(SqlTokenKind.Comment, GetTokenText(), 0, start, position, lineStart, line, newLineStart, newLine);
                        break;
                    }
                }

                // Text matching commentException is put back, and the block comment test is
                // skipped for it, so it falls through to the later rules.
                if(commentException != null && IsToken(commentException))
                {
                    position -= commentException.Length;
                    index -= commentException.Length;
                }
                else if(IsToken(blockCommentStart))
                {
                    bool skipComment = (options & ParseOptions.SkipComments) != 0;
                    skipped=true;
                    if(skipComment)
                        tokenStart = index;
                    else if(tokenBuilder != null) 
                        tokenBuilder.Append(blockCommentStart);

                    for(;;)
                    {
                        if(IsToken(blockCommentEnd))
                        {
                            ch = PeekScanChar();
                            if(skipComment)
                                tokenStart = index;
                            else if(tokenBuilder != null) 
                                tokenBuilder.Append(blockCommentEnd);
                            break;
                        }
                        else
                        {
                            ch = ScanChar();
                            if(IsNewLine(ref ch))
                            {
                                newLineStart=position;newLine++;
                            }
                            else if(ch == EndChar && IsEof())
                                break;

                            if(skipComment)
                                tokenStart = index;
                            else if(tokenBuilder != null) 
                                tokenBuilder.Append(ch);
                        }
                    }
                    if(skipComment)
                        start = position;
                    else
                        return new LexToken(SqlTokenKind.Comment, GetTokenText(), 0, start, position, lineStart, line, newLineStart, newLine);
                }

                // Line values move on so a token after skipped text starts on the right line.
                line = newLine;
                lineStart = newLineStart;

            }while(skipped);

            for(int i = 0; i < quoteChars.Length; i++)
            {
                if(ch == quoteChars[i])
                {
                    // ReadBuf reads this flag so a skipped value's text is never saved.
                    this.skipValue = (options & ParseOptions.SkipStringValue) != 0;
                    SkipScanChar();
                    if(!((options & ParseOptions.IncludeStringQuotes) != 0))
                        tokenStart = index;

                    bool qprm = false;
                    char opc = '\0';

                    // With QuotedPrefix, a literal after the identifier q, in any case, uses the
                    // char after the quote as its delimiter. Brackets close with their partner;
                    // any other char closes with itself. Whitespace or another quote turns this
                    // off.
                    if((((options & ParseOptions.QuotedPrefix) != 0) && (this.current.Kind == SqlTokenKind.Identifier)) && current.ToString().ToLower(CultureInfo.InvariantCulture) == "q")
                    {
                        qprm = true;
                        opc = PeekScanChar();
                        if(opc == ch || opc == ' ' || opc == '\t' || opc == '\r')
                            qprm = false;
                        else switch (opc)
                        {
                            case '(': opc = ')'; break;
                            case '[': opc = ']'; break;
                            case '{': opc = '}'; break;
                            case '<': opc = '>'; break;
                            default: break;
                        }

                    }

                    for(;;)
                    {
                        ch = ScanChar();
                        // A line break inside the literal advances the line count.
                        if(IsNewLine(ref ch))
                        {
                            newLineStart=position;newLine++;
                        }
                        else if(ch == '\\' && (this.options & ParseOptions.BackslashEscape) != 0)
                        {
                            // With BackslashEscape the backslash and the next char are both kept
                            // and the next char never ends the literal.
                            if(tokenBuilder != null)
                                tokenBuilder.Append(ch);
                            ch = ScanChar();		
                        }
                        else if(ch == quoteChars[i])
                        {
                            // With DoubledStringQuotes the first of two quotes is kept and the
                            // second is scanned as content, so the pair does not end the literal.
                            if((options & ParseOptions.DoubledStringQuotes) != 0 && PeekScanChar() == quoteChars[i])
                            {
                                if(tokenBuilder != null)
                                    tokenBuilder.Append(ch);
                                ch = ScanChar();
                            }
                            else
                            {
                                if((options & ParseOptions.IncludeStringQuotes) != 0)
                                {
                                    if(tokenBuilder != null)
                                        tokenBuilder.Append(ch);
                                }
                                else
                                    this.trimCount = 1;

                                // While a q-delimiter is open, a quote does not end the literal.
                                // Example: in q'[it's]' the apostrophe is kept, and the quote
                                // after ']' ends it.
                                if(qprm)
                                    continue;
                                break;
                            }
                        }
                        else if(qprm && ch == opc && PeekScanChar() == quoteChars[i])
                        {
                            qprm=false;
                        }
                        else if(ch == EndChar && IsEof())
                            break;

                        if(tokenBuilder != null)
                            tokenBuilder.Append(ch);
                    }
                    // Doubled quotes collapse to one in the value. Example: 'it''s' gives "it's".
                    // Under SkipStringValue the value is null and the flag is cleared.
                    String s1 = null;
                    if (!this.skipValue)
                    {
                        s1 = GetTokenText();

                        if(s1 != null && (options & ParseOptions.DoubledStringQuotes) != 0)
                            s1 = s1.Replace(new string(quoteChars[i], 2), quoteChars[i].ToString());
                    }
                    else
                        this.skipValue = false;
                    
                    return new LexToken(SqlTokenKind.String, s1, 0, start, position, lineStart, line, newLineStart, newLine);
                }
            }
            // identifierQuote is checked first, so when both openers are the same char it closes
            // with identifierQuote.
            if(ch == identifierQuote || ch == altIdentifierQuote)
            {
                char closingQuote = ch == identifierQuote? identifierQuote : altIdentifierClose;
                SkipScanChar();
                bool incq = (options & ParseOptions.IncludeIdentifierQuotes) != 0;
                if(!incq)
                    tokenStart = index;

                // Set once a doubled closing quote is seen, so the Replace below runs only then.
                bool q1 = false;

                for(;;)
                {
                    ch = ScanChar();
                    if(ch == closingQuote)
                    {
                        if((options & ParseOptions.DoubledIdentifierQuotes) != 0 && PeekScanChar() == closingQuote)
                        {
                            q1 = true;
                            if(tokenBuilder != null)
                                tokenBuilder.Append(ch);
                            ch = ScanChar();
                        }
                        else
                        {
                            if(incq)
                            {
                                if(tokenBuilder != null)
                                    tokenBuilder.Append(ch);
                            }
                            else
                                this.trimCount = 1;
                            break;
                        }
                    }
                    if(IsNewLine(ref ch))
                    {
                        newLineStart=position;newLine++;
                    }
                    else if(ch == EndChar && IsEof())
                        break;

                    if(tokenBuilder != null)
                        tokenBuilder.Append(ch);
                }
                
                String s = GetTokenText();
                if(s != null && ((options & ParseOptions.DoubledIdentifierQuotes) != 0) && q1)
					s = s.Replace(new string(closingQuote, 2), closingQuote.ToString());
                return new LexToken(SqlTokenKind.Identifier, s, 0, start, position, lineStart, line, newLineStart, newLine);
            }

            // A prefixed name continues with letters, digits, '_' or the extra identifier chars;
            // digits may come first. The prefix is dropped unless IncludeIdentifierQuotes is set,
            // and a lone prefix gives a token with no name text.
            if(ch == this.prefixChar)
            {
                SkipScanChar();
                bool a1 = (this.options & ParseOptions.IncludeIdentifierQuotes) != 0;
                if(!a1)
                    tokenStart = index;
                ch = PeekScanChar();
                if(char.IsLetterOrDigit(ch) || ch == '_' || ch == this.identifierChar1 || ch == this.identifierChar2)
                {
                    do{
                            SkipScanChar();
                            if(tokenBuilder != null)
                                tokenBuilder.Append(ch);

                        ch = PeekScanChar();
                    }
                    while(char.IsLetterOrDigit(ch) || ch == '_' || ch == this.identifierChar1 || (ch == this.identifierChar2));
                }
                String vr = GetTokenText();
                if(vr != null && (options & ParseOptions.UpperCase) != 0)
                    vr = vr.ToUpper(this.culture);
                else if(vr != null && (options & ParseOptions.LowerCase) != 0)
                    vr = vr.ToLower(this.culture);
                return new LexToken(SqlTokenKind.Identifier, vr, 0, start, position, lineStart, line, newLineStart, newLine);
            }
            // Numbers have no sign or exponent of their own. A separator counts only when a digit
            // follows. Example: "12." gives 12 and leaves the separator.
            if((ch >= '0' && ch <= '9'))
            {
                do{
                    SkipScanChar();
                    if(tokenBuilder != null)
                        tokenBuilder.Append(ch);
                        
                    ch = PeekScanChar();
                }
                while(ch >= '0' && ch <= '9');

                if(IsTokenWithoutSkip(this.decimalSeparator))
                {
                    int ttl = this.decimalSeparator.Length;
                    char ctmp = this.PeekScanChar(ttl);
                    if(ctmp >= '0' && ctmp <= '9')
                    {
                        if(tokenBuilder != null)
                            tokenBuilder.Append(this.decimalSeparator);
                        SkipScanChar(ttl);
                        ch = ctmp;
                        do{
                            SkipScanChar();
                            if(tokenBuilder != null)
                                tokenBuilder.Append(ch);
                        
                            ch = PeekScanChar();
                        }
                        while(ch >= '0' && ch <= '9');
                    }
                }

                // A letter after the digits turns the token into Literal, or Identifier under
                // SuffixedNumberAsIdentifier. Example: "1e+5" is one Literal, since '+' and '-'
                // continue the suffix.
                if(char.IsLetter(ch))
                {
                    do
                    {
                        SkipScanChar();
                        if(tokenBuilder != null)
                            tokenBuilder.Append(ch);
                    
                        ch = PeekScanChar();
                    }while(char.IsLetter(ch) || ch >= '0' && ch <= '9' ||
                        ch == '-' || ch == '+');

                    SqlTokenKind kind = SqlTokenKind.Literal;
                    if((options & ParseOptions.SuffixedNumberAsIdentifier) == ParseOptions.SuffixedNumberAsIdentifier) 
                    {
                        kind = SqlTokenKind.Identifier;
                    }                    
                    return new LexToken(kind, GetTokenText(), 0, start, position, lineStart, line, newLineStart, newLine);
                }

                // A value that cannot be converted stays as its string, and NoText leaves it null.
                // Example: with separator ",", the text "3,5" becomes 3.5m.
                object number = GetTokenText();
                try
                {
                    if(number != null)
					if(this.GetDecimalSeparator() == NumberFormatInfo.InvariantInfo.NumberDecimalSeparator)
						number = Convert.ToDecimal(number, NumberFormatInfo.InvariantInfo);
					else
					{
					    NumberFormatInfo format = (NumberFormatInfo)NumberFormatInfo.InvariantInfo.Clone();
					    format.NumberDecimalSeparator = this.GetDecimalSeparator();
					    number = Convert.ToDecimal(number, format);
					}
                }
                catch {}

                return new LexToken(SqlTokenKind.Number, number, 0, start, position, lineStart, line, newLineStart, newLine);
            }
            if(char.IsLetter(ch) || ch == '_' || ch == this.identifierChar1 || ch == this.identifierChar2)
            {
                // Options are cleared while the word is scanned so NoText cannot suppress its
                // text; the text is needed for the reserved-word lookup. finally restores them
                // even if scanning throws.
                ParseOptions om = this.options;
                this.options = (ParseOptions)0;
                String ps;
                try
                {
                    do{
                        this.SkipScanChar();
                        if(((this.tokenBuilder != null)))
                            this.tokenBuilder.Append(ch);
                        ch = this.PeekScanChar();
                    }while(char.IsLetterOrDigit(ch) || ch == '_' || ch == this.identifierChar1 || ch == this.identifierChar2 ||
                        ch == '-' && ((om & ParseOptions.DashInIdentifiers) == ParseOptions.DashInIdentifiers));
                    ps = GetTokenText();
                }
                finally
                {
                    this.options = om;
                }
                object tp;
                // The lookup key is always the upper-case form in this culture. LowerCase changes
                // only the returned text, after the lookup. Example: "select" finds an entry
                // stored as "SELECT".
                if((options & ParseOptions.UpperCase) != 0)
                {
                    ps = ps.ToUpper(this.culture);
                    tp = reservedWords[ps];
                }                                            
                else
                {
                    tp = reservedWords[ps.ToUpper(this.culture)];
                    if((options & ParseOptions.LowerCase) != 0)
                        ps = ps.ToLower(this.culture);
                }

                SqlTokenKind t = SqlTokenKind.Keyword;
                // A word missing from the table is an Identifier with id 0. Table values must be
                // boxed ints for the cast below.
                if(tp == null)
                {
                    tp = 0;
                    t = SqlTokenKind.Identifier;                    
                }           
						
                return new LexToken(t, ps, (int)tp, start, position, lineStart, line, newLineStart, newLine);
            }
        
            // Longest match: up to nameLength chars are tried, shortening by one each time.
            // Example: with length 3 and input "<>=1", "<>=" is tried, then "<>", then "<".
            String symbol = PeekScanString(nameLength);
            for(int l = symbol.Length; l > 0; --l )
            {
                object id = (this.resolver == null) ? symbols[symbol] : this.resolver(symbol);
                if(id!=null)
                {
                    SkipScanChar(l);
                    return new LexToken(SqlTokenKind.Symbol, symbol, (int)id, start, position, lineStart, line, newLineStart, newLine);
                }
                symbol = symbol.Substring(0, l - 1);
            }
            // Any other char becomes a Character token whose value is that char.
            return new LexToken(SqlTokenKind.Character, this.ScanChar(), 0, start, position, lineStart, line, newLineStart, newLine);
        }

        /// <summary>
        /// Treats LF, CR, or CRLF as one break. For CRLF the break is the LF, which is read after
        /// the CR, so both chars are kept.
        /// </summary>
        private bool IsNewLine(ref char ch)
        {
            if(ch == '\n')
                return true;
            else if(ch == '\r')
            {
                return PeekScanChar() != '\n';
            }
            else
                return false;
        }

        public Token ReadUntil(params String[] terminators)
        {
            // Reads raw text from the current token's Bound up to the first terminator, which is
            // not consumed, or to the end of input. Quotes and comments get no special handling.
            // Example: ReadUntil(";") on "abc;def" gives "abc", and the next scan starts at ';'.
            if(this.text == null) return Token.Null;
            this.previous = current;
            // A peeked token would be stale once the raw text is read.
            this.peeked = null;
            int lineStart, newLineStart;
            int line;
            int newLine;
            
            lineStart = current.OriginOffset;
            line = current.ColumnNumber;
            
            newLineStart = lineStart; newLine = line;

            if(reader == null) this.index = this.position = current.Bound;

            int start = position;
            tokenStart = index;

            trimCount = 0;
            tokenBuilder = null;

            char ch = PeekScanChar();
                
            if(ch == EndChar)
            {
                if(IsEof())
                {
                    if(reader != null)
                        reader.Close();
                    
                    return new LexToken(SqlTokenKind.EndOfFile, "", 0, start, start, lineStart, line, newLineStart, newLine);
                }
            }

            for(;;)
            {
                bool found = false;
                // Terminators are tested at each char before it is read; with none given, reading
                // runs to the end of input.
                for(int j = 0; j < terminators.Length; j++)
                {
                    if(IsTokenWithoutSkip(terminators[j]))
                    {
                        found=true;
                        break;
                    }
                }
                if(found) break;
                ch = ScanChar();
                if(IsNewLine(ref ch))
                {
                    newLineStart=position;newLine++;
                }
                else if(ch == EndChar && IsEof())
                    break;

                if(tokenBuilder != null) 
                    tokenBuilder.Append(ch);
            }
            // The result becomes the current token, with kind Symbol and id 0.
            current = new LexToken(SqlTokenKind.Symbol, GetTokenText(), 0, start, position, lineStart, line, newLineStart, newLine);
            return current;
        }
    
        public Token PeekToken()
        {
            // Scans from current without changing current or previous; repeated calls return the
            // same token until NextToken or ReadUntil clears it.
            if(this.peeked == null)
                this.peeked = ScanToken(current);
            return this.peeked;
        }

		/// <summary>
		/// Возвращает текущий лексический токен.
		/// </summary>
        public Token CurrentToken()
        {
            return this.current;
        }

        public bool IsStreamSource()
		{
			return this.reader != null;
		}

        public string GetText()
        {
            // In reader mode text holds only the buffer, so an empty string is returned.
            return (reader != null)? "" : this.text;
        }

        public void SetText(string value)
        {
            // Switches to string mode and restarts the scan; the old reader is dropped without
            // being closed.
            this.text = value;
            this.reader = null;
            Reset();
        }

		public TextReader GetReader()
		{
			return this.reader;
		}

		public void SetReader(TextReader value)
		{
			this.reader = value; 
            // text is cleared so Reset loads the first buffer from the new reader.
            this.text = null;
            Reset();
		}

		public String GetQuoteChars()
		{
			return new String(this.quoteChars);
		}

		public void SetQuoteChars(String value)
		{
			// Each char of value opens and closes a string literal; ScanToken tests them in order.
			this.quoteChars = value.ToCharArray();
		}

        public int GetNameLength()
		{
			return this.nameLength;
		}

        public void SetNameLength(int value)
		{
			// Symbols longer than this never match; with 0, every symbol char becomes a Character
			// token.
			this.nameLength = value;
		}

        public Hashtable GetIdentifiers()
		{
			// Returns the reserved-word table, upper-cased words mapped to keyword ids.
			return this.reservedWords;
		}

        public Hashtable GetKeywords()
		{
			// Returns the symbol table, which also holds the setting entries.
			return this.symbols;
		}

        public TokenResolver GetResolver()
        {
            return this.resolver;
        }

        public void SetResolver(TokenResolver value)
        {
            this.resolver = value;
        }

        public char[] GetIdentifierChars()
        {
            // '\0' marks an unused slot, so only the chars in use are returned.
            if(this.identifierChar1 == '\x00' && this.identifierChar2 == '\x00')
                return new char[0];
            if(this.identifierChar2 == '\x00')
                return new char[1]{this.identifierChar1};
            return new char[2]{this.identifierChar1, this.identifierChar2};
        }

        /// <summary>
        /// Raises an exception if more than 2 custom chars are used in input array.
        /// </summary>
        public void SetIdentifierChars(char[] value)
        {
            // The length of value picks how many slots are filled; unused slots get '\0'.
            if(value == null) throw new ArgumentNullException("value");
            switch (value.Length)
            {
                case 0:
                    this.identifierChar1 = '\x00';
                    this.identifierChar2 = '\x00';
                    break;
                case 1:
                    this.identifierChar1 = value[0];
                    this.identifierChar2 = '\x00';
                    break;
                case 2:
                    this.identifierChar1 = value[0];
                    this.identifierChar2 = value[1];
                    break;
                default :
                    throw new ArgumentException("Lexer does not support more than two custom identifier chars.", "value");
            }
        }

        public String GetStringQuote()
		{
			// Returns the opener that closes with itself.
			return this.identifierQuote.ToString();
		}

        public void SetStringQuote(String value)
		{
            // Null or empty stores EndChar, the end marker, so only a U+FFFF char in the text
            // could open such an identifier.
            if(value == null || value == String.Empty)
                this.identifierQuote = EndChar;
            else
			    this.identifierQuote = value[0];
		}

		public String GetIdentifierQuote()
		{
			return this.altIdentifierQuote.ToString();
		}

		public void SetIdentifierQuote(String value)
		{
            // Same rule for the opener that closes with altIdentifierClose.
            if(value == null || value == String.Empty)
                this.altIdentifierQuote = EndChar;
            else
                this.altIdentifierQuote = value[0];
		}

		public String GetAltQuote()
		{
			return this.altIdentifierClose.ToString();
		}

		public void SetAltQuote(String value)
		{
            // Same rule for the closing char of that opener.
            if(value == null || value == String.Empty)
                this.altIdentifierClose = EndChar;
			else
			    this.altIdentifierClose = value[0];
		}

		public String[] GetLineComments()
		{
			return this.lineComments;
		}

		public void SetLineComments(String[] value)
		{
			// ScanToken tries these in array order and stops at the first match.
			this.lineComments = value;
		}

		public String GetBlockCommentStart()
		{
			return this.blockCommentStart;
		}

		public void SetBlockCommentStart(String value)
		{
			// Line comments are tried first, so a block opener that begins with a line comment
			// marker is read as a line comment.
			this.blockCommentStart = value;
		}

		public String GetBlockCommentEnd()
		{
			return this.blockCommentEnd;
		}

		public void SetBlockCommentEnd(String value)
		{
			this.blockCommentEnd = value;
		}

        public String GetDecimalSeparator()
        {
            return this.decimalSeparator;
        }

        public void SetDecimalSeparator(String value)
        {
            // Used both to find the fraction of a number and to convert its text. Example: ","
            // lets "3,5" scan as one number.
            this.decimalSeparator = value;
        }

	}
}
