/*
 * Turns SQL text into tokens, read either from a whole string or from a TextReader through a fixed
 * 8192-char buffer that is shifted and refilled as scanning crosses its end. The private
 * constructor applies the dialect settings carried in the symbol table, and the public
 * constructors then attach the source and call Reset. NextToken and PeekToken both call ReadToken
 * on the current token. For a string source ReadToken restarts at that token's end position. For a
 * reader source it continues from the buffer index, so a peeked token is cached until NextToken
 * takes it. Marking (BeginMark, TakeMarked) and ReadUntil share the same buffer, lexeme and line
 * state.
 */
using System;
using System.IO;
using System.Text;
using System.Globalization;
using System.Collections;

namespace Devart.Common
{
  // SQL lexer reading from a string or a text reader
  internal sealed class Lexer
  { 
    // Default longest symbol length
    public const int DefaultSymbolLength = 3;

    // Char capacity of the input buffer
    private const int BufferCapacity = 8192;

    // Char returned at the end of input
    private const char EndOfText = '\uFFFF';

    // Setting codes recognized in a symbol table
    internal const int StringDelimitersSetting = 10001;
    /// <summary>
    /// Each setting code is looked for as a value in the symbol table, and that entry's key is the
    /// setting's text; for example, a key "\"" stored with QuoteCharSetting sets the quote char.
    /// </summary>
    internal const int QuoteCharSetting = 10002;
    internal const int AltQuoteCharSetting = 10003;
    internal const int AltQuoteCloseCharSetting = 10004;
    internal const int LineCommentSetting = 10005;
    internal const int BlockCommentStartSetting = 10006;
    internal const int BlockCommentEndSetting = 10007;
    internal const int IdentifierQuoteSetting = 10008;
    internal const int BlockCommentGuardSetting = 10009;

    // Internal representation of an SQL source
    private string text;

    // Character index of the current position within the source
    private int position;

    // Input stream
    private TextReader reader;

    // Characters in the input buffer
    private int bufferLength = 0;

    // Index within the input buffer
    private int bufferIndex = 0;

    // Start of lexeme
    private int lexemeStart = 0;

    // Length of the closing delimiter excluded from the lexeme
    private int lexemeTrim = 0;

    // Start of marked text
    private int markStart = -1;

    // Text builder for multi-buffer lexemes
    private StringBuilder lexemeBuilder = null;

    // Text builder for marked text
    private StringBuilder markBuilder = null;

    // Lexer behavior control flags
    private LexerOptions options;

    // Known symbols
    private Hashtable symbols;

    // Keywords
    private Hashtable keywords;

    // String delimiter chars
    private char[] stringDelimiters = new char[]{'\''};

    // Identifier quote char
    private char identifierQuote;

    // Quoted identifier delimiter char
    private char quoteChar = '\"';

    // Alternative quoted identifier opening char
    private char altQuoteChar = '\"';

    // Alternative quoted identifier closing char
    private char altQuoteCloseChar = '\"';

    // Text in front of which no block comment is recognized
    private string blockCommentGuard;

    // Set while the value of the current string is not kept
    private bool skipStringValue = false;

    // Line comment strings
    private string[] lineComments = new string[]{"--"};

    // Block comment start string
    private string blockCommentStart = "/*";

    // Block comment end string
    private string blockCommentEnd = "*/";

    // Current token
    private Token currentToken = Token.Empty;

    // Previous token
    private Token previousToken = Token.Empty;

    // Peek token
    private Token peekedToken = null;

    // Compare info used to match symbols
    private CompareInfo compareInfo = CultureInfo.CurrentCulture.CompareInfo;

    // Decimal point
    private string decimalSeparator = NumberFormatInfo.CurrentInfo.NumberDecimalSeparator;

    // Delegate that is invoked when looking up a symbol
    private ValueResolver valueResolver = null;

    // Culture info used when parsing 
    private CultureInfo culture = CultureInfo.CurrentCulture;

    // First custom identifier char
    private char identifierChar1 = '$';

    // Second custom identifier char
    private char identifierChar2 = '#';

    // Longest symbol length
    private int symbolLength = 3;

    // Constructor reading the settings from the symbol table
    private Lexer(Hashtable symbols, Hashtable keywords, LexerOptions options)
    {
      this.options = options;
      this.symbols = symbols;
      this.keywords = keywords;

      // Counts line comment entries seen so far. The first replaces the default "--" array and
      // each later one grows the array by one; their order follows the Hashtable's enumeration
      // order.
      int lineCommentCount = 0;

      foreach (DictionaryEntry entry in symbols)
      {
        // Every value in the symbol table must be a boxed int or this cast throws
        // InvalidCastException; entries whose code is not a setting are ordinary symbols left for
        // ReadToken to look up.
        switch ((int)entry.Value)
        {
          case StringDelimitersSetting:
            // Each char of the key becomes a string delimiter, e.g. a key of two chars gives two
            // delimiters.
            this.stringDelimiters = ((string)entry.Key).ToCharArray();
            break;
          case IdentifierQuoteSetting:
            // Only the first char of the key is used; an empty key throws IndexOutOfRangeException
            // here and in the cases below.
            this.identifierQuote = ((string)entry.Key)[0];
            break;
          case QuoteCharSetting:
            this.quoteChar = ((string)entry.Key)[0];
            break;
          case AltQuoteCharSetting:
            this.altQuoteChar = ((string)entry.Key)[0];
            break;
          case AltQuoteCloseCharSetting:
            this.altQuoteCloseChar = ((string)entry.Key)[0];
            break;
          case LineCommentSetting:
            lineCommentCount++;

            if (lineCommentCount == 1)
            {
              this.lineComments = new string[]{entry.Key.ToString()};
            }
            else
            {
              string[] comments = new string[lineCommentCount];
              this.lineComments.CopyTo(comments, 0);
              comments[lineCommentCount - 1] = entry.Key.ToString();
              this.lineComments = comments;
            }
            break;
          case BlockCommentStartSetting:
            this.blockCommentStart = (string)entry.Key;
            break;
          case BlockCommentEndSetting:
            this.blockCommentEnd = (string)entry.Key;
            break;
          case BlockCommentGuardSetting:
            this.blockCommentGuard = (string)entry.Key;
            break;
        }
      }
    }

    // Constructor
    public Lexer(TextReader reader, ValueResolver valueResolver, Hashtable symbols, Hashtable keywords, LexerOptions options)
    : this(symbols, keywords, options)
    {
      this.reader = reader;
      this.valueResolver = valueResolver;
      // Reset reads the first block from the reader.
      this.Reset();
    }

    // Creates a new instance
    public Lexer(string text, LexerOptions options)
      : this(text, LexerDefaults.j, LexerDefaults.k, options)
    {}

    // Constructor
    public Lexer(string text, Hashtable symbols, Hashtable keywords, LexerOptions options)
    : this(symbols, keywords, options)
    {
      this.text = text;
      // Reset sets bufferLength to the whole text length, so the string acts as one buffer that
      // never refills.
      this.Reset();
    }

    // Creates a new instance
    public Lexer(TextReader reader, LexerOptions options)
      : this(reader, LexerDefaults.j, LexerDefaults.k, options)
    {}

    // Constructor
    public Lexer(TextReader reader, Hashtable symbols, Hashtable keywords, LexerOptions options)
    : this(symbols, keywords, options)
    {
      this.reader = reader;
      this.Reset();
    }

    public CultureInfo GetCulture()
    {
      return this.culture;
    }

    public void SetCulture(CultureInfo value)
    {
      this.culture = value;
      // Match and LookingAt compare through compareInfo, so the culture decides how comment
      // markers, decimal separators and ReadUntil terminators match; it also drives the case
      // changes and keyword lookup of names.
      this.compareInfo = this.culture.CompareInfo;
    }

    // Restarts lexing from the beginning of the source
    public void Reset()
    {
      // Clears the tokens and the peek cache and rewinds to position 0, so the next ReadToken
      // starts from Token.Empty, whose end position and line are 0.
      this.previousToken = this.currentToken = Token.Empty;
      this.peekedToken = null;
      this.bufferIndex = 0;
      this.position = 0;
      this.lexemeStart = 0;
      this.lexemeBuilder = null;

      // For a reader source only a lexer with no buffer loaded yet reads a block here; once text
      // holds a buffer it is left in place.
      if (this.reader != null) 
      {
        if (this.text != null) 
          return;

        this.bufferLength = 0;
        this.FillBuffer();
      }
      else
      {
        // A null string source gives an empty buffer; ReadToken then returns Token.EndOfInput
        // because text is null.
        this.bufferLength = (this.text == null) ? 0 : this.text.Length;
      }        
    }

    public Token PreviousToken()
    {
      return this.previousToken;
    }

    public Token NextToken()
    {
      this.previousToken = this.currentToken;

      // A token cached by PeekToken is handed out instead of scanning again, which matters for a
      // reader source that cannot rewind.
      if (this.peekedToken != null)
      {
        this.currentToken = this.peekedToken;
        this.peekedToken = null;
      }
      else
      {
        this.currentToken = this.ReadToken(this.currentToken);
      }

      return this.currentToken;
    }

    /// <summary>
    /// Slides the unread tail of the buffer to its front and fills the rest from the reader.
    /// Because the old buffer text is replaced, any lexeme or marked text that began earlier in it
    /// is first saved into a builder.
    /// </summary>
    private void FillBuffer()
    {
      if (this.reader == null)
        return;

      if (this.lexemeBuilder == null)
      {
        // Keep the part of the current lexeme that is already in the buffer
        if ((this.lexemeStart < this.bufferIndex) && ((this.options & LexerOptions.h) == 0) && !this.skipStringValue)
        {
          // From here on the scanning loops append each char to lexemeBuilder, and GetLexeme
          // returns its content instead of a buffer substring.
          this.lexemeBuilder = new StringBuilder(this.text.Substring(this.lexemeStart, this.bufferIndex - this.lexemeStart));
        }
        else
        {
          // Nothing of the lexeme has been consumed yet, or no text is kept, so after the shift
          // the lexeme simply starts at index 0.
          this.lexemeStart = 0;
        }
      }

      // A mark is active while markStart is non-negative; marked text that spans a refill is
      // collected in markBuilder the same way.
      if (this.markStart >= 0)
      {
        if (this.markBuilder == null)
        {
          if (this.markStart < this.bufferIndex)
          {
            this.markBuilder = new StringBuilder(this.text.Substring(this.markStart, this.bufferIndex - this.markStart));
          }
          else
          {
            this.markStart = 0;
          }
        }
        else
        {
          this.markBuilder.Append(this.text, 0, this.bufferIndex);
        }
      }

      char[] buffer = new char[BufferCapacity];

      // Example: with 8192 chars loaded and bufferIndex at 8190, the last 2 chars move to the
      // front and ReadBlock asks for 8190 more; if it returns 100, bufferLength becomes 102.
      if (this.bufferIndex < this.bufferLength)
      {
        // With the index at 0 nothing has been consumed, so a full buffer that is still all unread
        // cannot make room.
        if (this.bufferIndex == 0) 
          throw new ArgumentException("'CharBufferCapacity' to small.");

        this.bufferLength -= this.bufferIndex;

        this.text.CopyTo(this.bufferIndex, buffer, 0, this.bufferLength);
      }
      else
      {
        this.bufferLength = 0;
      }

      // The helpers below refill only when bufferLength equals BufferCapacity, so a read that
      // leaves the buffer short marks the end of input.
      this.bufferLength += this.reader.ReadBlock(buffer, this.bufferLength, BufferCapacity - this.bufferLength);

      // The whole array becomes the string, so chars past bufferLength are padding that the
      // bufferLength checks keep from being read.
      this.text = new string(buffer);

      this.bufferIndex = 0;
    }

    /// <summary>
    /// Returns the char at the buffer index without consuming it, refilling when a full buffer has
    /// been used up, and EndOfText past the end. A real U+FFFF char in the source also comes back
    /// as EndOfText, so callers confirm the end with AtEnd.
    /// </summary>
    private char PeekChar()
    {
      if (this.bufferIndex < this.bufferLength)
        return this.text[this.bufferIndex];

      if (this.bufferLength == BufferCapacity) 
      {
        this.FillBuffer();

        if (this.bufferIndex < this.bufferLength) 
          return this.text[this.bufferIndex];
      }

      return EndOfText;
    }

    /// <summary>
    /// Looks offset chars past the next one without consuming, e.g. PeekChar(1) is the char after
    /// the next; it refills once when the lookahead runs past a full buffer.
    /// </summary>
    private char PeekChar(int offset)
    {
      int index = this.bufferIndex + offset;

      if (index < this.bufferLength)
        return this.text[index];

      if (this.bufferLength == BufferCapacity) 
      {
        this.FillBuffer();
        // After a refill the unread chars start at index 0 and bufferIndex is 0, so the offset
        // indexes the new buffer directly.
        offset += this.bufferIndex;

        if (offset < this.bufferLength)
          return this.text[offset];
      }

      return EndOfText;
    }

    /// <summary>
    /// Returns up to length chars ahead without consuming them. Near the end the result is shorter,
    /// e.g. 2 chars when 3 are asked and 2 remain, and the symbol loop in ReadToken works from that
    /// shorter string.
    /// </summary>
    private string PeekString(int length)
    {
      if (this.bufferIndex + length <= this.bufferLength)
        return this.text.Substring(this.bufferIndex, length);

      if (this.bufferLength == BufferCapacity)
        this.FillBuffer();

      int available = this.bufferLength - this.bufferIndex;

      if (length <= available)
        return this.text.Substring(this.bufferIndex, length);

      return this.text.Substring(this.bufferIndex, available);
    }

    /// <summary>
    /// Consumes one char, moving the buffer index and the absolute position together; at the end it
    /// returns EndOfText without moving.
    /// </summary>
    private char ReadChar()
    {
      if (this.bufferIndex < this.bufferLength)
      {
        this.position++;
        return this.text[this.bufferIndex++];
      }

      if (this.bufferLength == BufferCapacity) 
      {
        this.FillBuffer();

        if (this.bufferIndex < this.bufferLength)
        {
          this.position++;
          return this.text[this.bufferIndex++];
        }
      }

      return EndOfText;
    }

    /// <summary>
    /// Consumes the char that PeekChar returned, keeping position and bufferIndex in step.
    /// </summary>
    private void Advance()
    {
      if (this.bufferIndex < this.bufferLength)
      {
        this.position++;
        this.bufferIndex++;
      }
      else if (this.bufferLength == BufferCapacity) 
      {
        this.FillBuffer();

        this.position++;
        this.bufferIndex++;
      }
    }

    /// <summary>
    /// True when no unread char remains and a refill cannot add any; a buffer shorter than
    /// BufferCapacity is final.
    /// </summary>
    private bool AtEnd()
    {
      if (this.bufferIndex < this.bufferLength)
        return false;

      if (this.bufferLength == BufferCapacity) 
      {
        this.FillBuffer();
        return (this.bufferIndex >= this.bufferLength);
      }

      return true;
    }

    /// <summary>
    /// Consumes value only when the next chars equal it under compareInfo with CompareOptions.None;
    /// otherwise nothing is consumed. The exact first-char test rejects most positions before the
    /// culture compare runs.
    /// </summary>
    private bool Match(string value)
    {
      int length = value.Length;

      // Refilling when the value would run past a full buffer lets a marker split across two
      // blocks still be found.
      if ((this.bufferLength - this.bufferIndex < length) && this.bufferLength == BufferCapacity) 
        this.FillBuffer();

      if (this.bufferLength - this.bufferIndex < length)
        return false;

      if (this.text[this.bufferIndex] != value[0])
        return false;

      if (this.compareInfo.Compare(this.text, this.bufferIndex, length, value, 0, length, CompareOptions.None) == 0)
      {
        this.position += length;
        this.bufferIndex += length;

        return true;
      }

      return false;
    }

    /// <summary>
    /// Same test as Match without consuming. A null or empty value never matches, so an unset
    /// decimal separator or an empty terminator just fails the test.
    /// </summary>
    private bool LookingAt(string value)
    {
      if ((value == null) || (value.Length == 0))
        return false;

      int length = value.Length;

      if ((this.bufferLength - this.bufferIndex < length) && this.bufferLength == BufferCapacity) 
        this.FillBuffer();

      if ((this.bufferLength - this.bufferIndex < length) || (this.text[this.bufferIndex] != value[0]))
        return false;

      return (this.compareInfo.Compare(this.text, this.bufferIndex, length, value, 0, length, CompareOptions.None) == 0);
    }

    /// <summary>
    /// Consumes up to count chars, clamped to what is available, e.g. Skip(3) with 2 chars left
    /// moves by 2.
    /// </summary>
    private void Skip(int count)
    {
      if ((this.bufferLength - this.bufferIndex < count) && this.bufferLength == BufferCapacity) 
        this.FillBuffer();

      int length = Math.Min(this.bufferLength - this.bufferIndex, count);

      this.position += length;
      this.bufferIndex += length;
    }

    /// <summary>
    /// Returns the buffer text from lexemeStart up to the buffer index less lexemeTrim. For 'abc'
    /// with quotes excluded, lexemeStart sits after the opening quote and lexemeTrim 1 drops the
    /// closing one. Once a refill has created lexemeBuilder, its content is returned instead.
    /// </summary>
    private string GetLexeme()
    {
      if (this.lexemeBuilder == null)
      {
        // Lexeme text is not kept when this option is set
        if ((this.options & LexerOptions.h) != 0)
          return null;

        return this.text.Substring(this.lexemeStart, this.bufferIndex - this.lexemeStart - this.lexemeTrim);
      }

      return this.lexemeBuilder.ToString(0, this.lexemeBuilder.Length);
    }

    // Starts marking text at the current token
    public void BeginMark()
    {
      // position minus EndPos is how far scanning has gone past the current token, so subtracting
      // it from bufferIndex gives the token's end as a buffer index. Example: position 120, EndPos
      // 115 and bufferIndex 40 give markStart 35.
      this.markStart = this.bufferIndex - (this.position - this.CurrentToken().EndPos);

      // A peeked token has already been scanned, so marking starts at its start instead.
      if (this.peekedToken != null)
      {
        this.markStart = this.bufferIndex - (this.position - this.peekedToken.StartPos);

        // A negative index means the peeked token began in the previous buffer. The first
        // -markStart chars of its text, the part before this buffer, seed markBuilder, and the
        // rest is read from index 0.
        if (this.markStart < 0)
        {
          this.markBuilder = new StringBuilder(this.peekedToken.ToString(), 0, -this.markStart, this.text.Length);
          this.markStart = 0;
        }
      }
    }

    /// <summary>
    /// When marked text has spilled into markBuilder, the builder is emptied and marking restarts
    /// at the start of the current buffer; a mark still held within one buffer is left as is.
    /// </summary>
    public void ResetMark()
    {
      if (this.markBuilder != null)
      {
        this.markBuilder = new StringBuilder(this.text.Length);
        this.markStart = 0;
      }
    }

    // Returns the marked text without the given number of last characters
    public string TakeMarked(int trimLength)
    {
      // Takes the buffer text from markStart to the buffer index less trimLength. If a refill
      // moved earlier text into markBuilder, the scanned part of the current buffer is added to it
      // first. Either way marking ends with markStart set to -1.
      string result;

      if (this.markBuilder == null)
      {
        result = this.text.Substring(this.markStart, this.bufferIndex - this.markStart - trimLength);
      }
      else
      {
        if (this.bufferIndex != 0)
          this.markBuilder.Append(this.text.Substring(0, this.bufferIndex));

        result = this.markBuilder.ToString(0, this.markBuilder.Length - trimLength);
        this.markBuilder = null;
      }

      this.markStart = -1;
      return result;
    }

    public string TextBefore(Token token)
    {
      // The trim is the distance from the token's start to the current position, so the result
      // stops just before the token. For a string source, a mark at 10 with position 25 and token
      // start 20 gives trim 5 and the text from 10 to 20.
      return this.TakeMarked(this.position - token.StartPos);
    }

    /// <summary>
    /// Scans one token after the given one. Whitespace and comments are handled first in a loop,
    /// either returned as tokens or skipped under the matching option. Then strings, quoted
    /// identifiers, identifier-quote names, numbers, alpha identifiers and symbols are tried in
    /// that order. A char matching none of them becomes a single-char token. Line and line-start
    /// numbers carry over from the given token and grow at each line break.
    /// </summary>
    private Token ReadToken(Token token)
    {
      if (this.text == null)
        return Token.EndOfInput;

      int startLineStart = token.GetLineStart();
      int startLine = token.GetLine();
      int lineStart = startLineStart;
      int line = startLine;
      bool lineBreakWhite = (this.options & LexerOptions.k) != 0;

      // A string source can restart at any token's end, which is what lets PeekToken and NextToken
      // both scan from the current token; a reader source keeps its buffer position.
      if (this.reader == null)
        this.bufferIndex = this.position = token.EndPos;

      int start = this.position;
      this.lexemeStart = this.bufferIndex;
      this.lexemeTrim = 0;
      this.lexemeBuilder = null;

      // True when a mark begins right where this token begins; skipped whitespace then moves the
      // mark forward so the marked text does not start with it.
      bool markAtStart = (this.markBuilder == null && this.markStart == this.bufferIndex);
      char ch = this.PeekChar();
      bool repeat;
      int i;
      string lexeme;
      bool discard;

      do 
      {
        repeat = false;

        // Handle eof
        if (ch == EndOfText && this.AtEnd())
        {
          // The reader is closed once its input is used up.
          if (this.reader != null) 
            this.reader.Close();

          return new PositionedToken(TokenKind.j, "", 0, start, start, startLineStart, startLine, lineStart, line);
        }

        // Handle white spaces
        if (ch <= ' ')
        {
          // Any char at or below a space, control chars included, counts as whitespace. With
          // LexerOptions.a set the run is dropped and the outer loop repeats; otherwise the run is
          // returned as one token.
          discard = (this.options & LexerOptions.a) != 0;

          do 
          {
            this.Advance();

            if (this.IsNewLine(ref ch))
            {
              line++;
              lineStart = this.position;

              // With LexerOptions.k set, a line break followed by more whitespace ends the token
              // right there, so each such line break closes its own whitespace token.
              if (lineBreakWhite && this.PeekChar() <= ' ')
                return new PositionedToken(TokenKind.g, this.GetLexeme(), 0, start, this.position, startLineStart, startLine, lineStart, line);
            }

            if (discard)
            {
              // Moving lexemeStart past each dropped char keeps the next lexeme from including it.
              this.lexemeStart = this.bufferIndex;

              if (markAtStart)
                this.markStart = this.bufferIndex;
            }
            else if (this.lexemeBuilder != null)
              this.lexemeBuilder.Append(ch);

            ch = this.PeekChar();

            if (ch == EndOfText && this.AtEnd())
              break;
          } 
          while (ch <= ' ');

          // Clearing the builder lets the next lexeme start from lexemeStart in the buffer.
          if (discard)
            this.lexemeBuilder = null;
        }

        // Emit white spaces as a separate token
        if (this.position > start)
        {
          if ((this.options & LexerOptions.a) == 0)
            return new PositionedToken(TokenKind.g, this.GetLexeme(), 0, start, this.position, startLineStart, startLine, lineStart, line);

          // Moving start past the skipped whitespace makes the next token begin after it.
          repeat = true;
          start = this.position;
        }

        // Handle line comments
        for (i = 0; i < this.lineComments.Length; i++)
        {
          // Markers are tried in array order, and Match consumes the marker on success.
          lexeme = this.lineComments[i];

          if (this.Match(lexeme))
          {
            discard = (this.options & LexerOptions.b) != 0;
            repeat = true;

            if (discard)
              this.lexemeStart = this.bufferIndex;
            else if (this.lexemeBuilder != null)
              this.lexemeBuilder.Append(lexeme);

            ch = this.ReadChar();

            // The comment runs to and includes the next line break, with CR LF counted as one, or
            // runs to the end of input.
            for (;;)
            {
              if (this.IsNewLine(ref ch))
              {
                line++;
                lineStart = this.position;

                if (discard) 
                  this.lexemeStart = this.bufferIndex;

                ch = this.PeekChar();
                break;
              }

              ch = this.ReadChar();

              if (ch == EndOfText && this.AtEnd())
                break;

              if (discard)
                this.lexemeStart = this.bufferIndex;
              else if (this.lexemeBuilder != null)
                this.lexemeBuilder.Append(ch);
            }

            // A skipped comment leaves this for loop and the outer loop repeats, so whitespace or
            // another comment after it is handled before the token itself.
            if (discard)
            {
              start = this.position;
              this.lexemeBuilder = null;
              break;
            }
            else
            {
              return new PositionedToken(TokenKind.h, this.GetLexeme(), 0, start, this.position, startLineStart, startLine, lineStart, line);
            }
          }
        }

        // No block comment starts at the guard text
        if (this.blockCommentGuard != null && this.Match(this.blockCommentGuard))
        {
          // Match consumed the guard, so it is stepped back; this pass then tries no block
          // comment, and the guard text is scanned as ordinary tokens.
          this.position -= this.blockCommentGuard.Length;
          this.bufferIndex -= this.blockCommentGuard.Length;
        }
        // Handle block comments
        else if (this.Match(this.blockCommentStart))
        {
          discard = (this.options & LexerOptions.b) != 0;
          repeat = true;

          if (discard) 
            this.lexemeStart = this.bufferIndex;
          else if (this.lexemeBuilder != null) 
            this.lexemeBuilder.Append(this.blockCommentStart);

          // Block comments do not nest: the first end marker closes the comment, and an
          // unterminated comment runs to the end of input.
          for (;;)
          {
            if (this.Match(this.blockCommentEnd))
            {
              // The char after the end marker is peeked so the checks that follow the loop see it.
              ch = this.PeekChar();

              if (discard)
              {
                this.lexemeStart = this.bufferIndex;
                break;
              }
              else if (this.lexemeBuilder == null)
              {
                break;
              }
              else
              {
                this.lexemeBuilder.Append(this.blockCommentEnd);
                break;
              }
            }

            ch = this.ReadChar();

            if (this.IsNewLine(ref ch)) 
            {
              line++;
              lineStart = this.position;
            }
            else if (ch == EndOfText && this.AtEnd())
            {
              break;
            }

            if (discard) 
              this.lexemeStart = this.bufferIndex;
            else if (this.lexemeBuilder != null)
              this.lexemeBuilder.Append(ch);
          }

          if (discard) 
            start = this.position;
          else
            return new PositionedToken(TokenKind.h, this.GetLexeme(), 0, start, this.position, startLineStart, startLine, lineStart, line);
        }

        // Lines crossed by skipped whitespace and comments count as before the token, so its start
        // line is the line where it actually begins.
        startLine = line;
        startLineStart = lineStart;
      } while (repeat);

      // Handle strings
      for (i = 0; i < this.stringDelimiters.Length; i++) 
      {
        char mark = this.stringDelimiters[i];

        if (ch == mark)
        {
          // With LexerOptions.l set the string is scanned but its value is not kept, and
          // FillBuffer saves none of it across a refill.
          this.skipStringValue = ((this.options & LexerOptions.l) != 0);
          this.Advance();

          // Without LexerOptions.c, lexemeStart moves past the opening delimiter and lexemeTrim
          // later cuts the closing one, so the value excludes both.
          if ((this.options & LexerOptions.c) == 0) 
            this.lexemeStart = this.bufferIndex;

          bool alternative = false;
          char alternativeMarker = '\0';

          // With LexerOptions.o, a string right after a kind d token reading q in any case takes
          // its next char as a custom close marker, with brackets mapped to their closing pair.
          // Example: q'[it's]' ends only at ]', so the inner quote stays in the value. A quote,
          // space, tab or CR after the opening quote keeps the normal form.
          if ((this.options & LexerOptions.o) != 0)
          {
            if ((this.currentToken.Kind == TokenKind.d) && this.currentToken.ToString().ToLower(CultureInfo.InvariantCulture) == "q")
            {
              alternative = true;
              alternativeMarker = this.PeekChar();

              if (alternativeMarker == mark || alternativeMarker == ' ' || alternativeMarker == '\t' || alternativeMarker == '\r')
                alternative = false;
              else if (alternativeMarker == '(')
                alternativeMarker = ')';
              else if (alternativeMarker == '[')
                alternativeMarker = ']';
              else if (alternativeMarker == '{')
                alternativeMarker = '}';
              else if (alternativeMarker == '<')
                alternativeMarker = '>';
            }
          }

          for (;;)
          {
            ch = this.ReadChar();

            if (this.IsNewLine(ref ch))
            {
              line++;
              lineStart = this.position;
            }
            else if (ch == '\\' && (this.options & LexerOptions.g) != 0) // '\' escapes the next char
            {
              // With LexerOptions.g a backslash escapes the next char, which is read without being
              // tested as a delimiter or a line break.
              if (this.lexemeBuilder != null)
                this.lexemeBuilder.Append(ch);

              ch = this.ReadChar();
            }
            else if (ch == mark)
            {
              // With LexerOptions.j a doubled delimiter stands for one delimiter char and does not
              // end the string; after the loop the doubling is collapsed, e.g. 'it''s' gives it's.
              if ((this.options & LexerOptions.j) != 0 && this.PeekChar() == mark)
              {
                if (this.lexemeBuilder != null)
                  this.lexemeBuilder.Append(ch);

                ch = this.ReadChar();
              }
              else
              {
                if ((this.options & LexerOptions.c) != 0)
                {
                  if (this.lexemeBuilder != null)
                    this.lexemeBuilder.Append(ch);
                }
                else
                {
                  this.lexemeTrim = 1;
                }

                // In the alternative form a delimiter that comes before the close marker does not
                // end the string.
                if (!alternative)
                  break;

                continue;
              }
            }
            else if (alternative && ch == alternativeMarker && this.PeekChar() == mark)
            {
              // The close marker followed by the delimiter switches back to the normal form, so
              // the delimiter read next ends the string.
              alternative = false;
            }
            else if (ch == EndOfText && this.AtEnd())
            {
              // An unterminated string runs to the end of input.
              break;
            }

            if (this.lexemeBuilder != null)
            {
              this.lexemeBuilder.Append(ch);
            }
          }

          string value = null;

          if (!this.skipStringValue)
          {
            value = this.GetLexeme();

            if ((this.options & LexerOptions.j) != 0)
              value = value.Replace(new string(mark, 2), mark.ToString());
          }
          else
          {
            // The flag is cleared here so FillBuffer keeps text again for later tokens.
            this.skipStringValue = false;
          }

          return new PositionedToken(TokenKind.f, value, 0, start, this.position, startLineStart, startLine, lineStart, line);
        }
      }

      bool quotedString;

      // Handle quoted identifiers
      if (ch == this.quoteChar || ch == this.altQuoteChar)
      {
        // An identifier opened with quoteChar closes with the same char; one opened with
        // altQuoteChar closes with altQuoteCloseChar. When both opening chars are equal,
        // quoteChar's rule wins.
        char closeChar = (ch == this.quoteChar) ? this.quoteChar : this.altQuoteCloseChar;

        this.Advance();
        // With LexerOptions.d the quote chars stay in the value; otherwise they are excluded the
        // same way as string delimiters.
        quotedString = ((this.options & LexerOptions.d) != 0);

        if (!quotedString) 
          this.lexemeStart = this.bufferIndex;

        bool doubled = false;

        for (;;)
        {
          ch = this.ReadChar();

          if (ch == closeChar)
          {
            // With LexerOptions.i a doubled close char stands for one char inside the name, and
            // the doubling is collapsed after the loop.
            if ((this.options & LexerOptions.i) != 0 && this.PeekChar() == closeChar)
            {
              doubled = true;

              if (this.lexemeBuilder != null)
                this.lexemeBuilder.Append(ch);

              ch = this.ReadChar();
            }
            else
            {
              if (quotedString)
              {
                if (this.lexemeBuilder != null)
                  this.lexemeBuilder.Append(ch);
              }
              else
              {
                this.lexemeTrim = 1;
              }

              break;
            }
          }
          else if (this.IsNewLine(ref ch))
          {
            line++;
            lineStart = this.position;
          }
          else if (ch == EndOfText && this.AtEnd())
          {
            break;
          }

          if (this.lexemeBuilder != null)
            this.lexemeBuilder.Append(ch);
        }

        string value = this.GetLexeme();

        if ((this.options & LexerOptions.i) != 0 && doubled)
          value = value.Replace(new string(closeChar, 2), closeChar.ToString());

        // Quoted names go out as kind d without a keyword lookup, so a quoted keyword stays an
        // ordinary name.
        return new PositionedToken(TokenKind.d, value, 0, start, this.position, startLineStart, startLine, lineStart, line);
      }

      // Handle identifiers behind the identifier quote char
      if (ch == this.identifierQuote)
      {
        // The default identifierQuote is '\0', which counts as whitespace and is always consumed
        // before this point, so this branch fires only when a setting supplies a char.
        this.Advance();

        if ((this.options & LexerOptions.d) == 0) 
          this.lexemeStart = this.bufferIndex;

        ch = this.PeekChar();

        // A quote char with no name char after it gives an empty lexeme, or just the quote char
        // with LexerOptions.d.
        if (char.IsLetterOrDigit(ch) || ch == '_' || ch == this.identifierChar1 || ch == this.identifierChar2)
        {
          do
          {
            this.Advance();

            if (this.lexemeBuilder != null)
              this.lexemeBuilder.Append(ch);

            ch = this.PeekChar();
          } 
          while (char.IsLetterOrDigit(ch) || ch == '_' || ch == this.identifierChar1 || ch == this.identifierChar2);
        }

        lexeme = this.GetLexeme();

        // LexerOptions.e upper-cases and LexerOptions.f lower-cases the name in the lexer's
        // culture; e wins when both are set.
        if ((this.options & LexerOptions.e) != 0)
          lexeme = lexeme.ToUpper(this.culture);
        else if ((this.options & LexerOptions.f) != 0) 
          lexeme = lexeme.ToLower(this.culture);

        return new PositionedToken(TokenKind.d, lexeme, 0, start, this.position, startLineStart, startLine, lineStart, line);
      }

      // Handle numbers
      if (ch >= '0' && ch <= '9')
      {
        do
        {
          this.Advance();

          if (this.lexemeBuilder != null)
            this.lexemeBuilder.Append(ch);

          ch = this.PeekChar();
        } 
        while (ch >= '0' && ch <= '9');

        // Also handle decimal separators that are more than one char long 
        if (this.LookingAt(this.decimalSeparator))
        {
          int separatorLength = this.decimalSeparator.Length;
          // The separator is taken only when a digit follows it, so in 1.x or a trailing 1. the
          // separator is left for the symbol branch.
          char next = this.PeekChar(separatorLength);

          if (next >= '0' && next <= '9')
          {
            if (this.lexemeBuilder != null)
              this.lexemeBuilder.Append(this.decimalSeparator);

            this.Skip(separatorLength);
            ch = next;

            do 
            {
              this.Advance();

              if (this.lexemeBuilder != null)
                this.lexemeBuilder.Append(ch);

              ch = this.PeekChar();
            } 
            while (ch >= '0' && ch <= '9');
          }
        }

        // Emit number with suffix
        if (char.IsLetter(ch))
        {
          // A letter after the digits starts a suffix that may hold digits, letters, + and -, e.g.
          // 1e-5 or 2.5E+3. The whole text goes out unconverted as kind k, or as kind d with
          // LexerOptions.n.
          do 
          {
            this.Advance();

            if (this.lexemeBuilder != null)
              this.lexemeBuilder.Append(ch);

            ch = this.PeekChar();
          } 
          while (ch >= '0' && ch <= '9' || ch == '-' || ch == '+' || char.IsLetter(ch));

          TokenKind kind = TokenKind.k;

          if ((this.options & LexerOptions.n) == LexerOptions.n) 
            kind = TokenKind.d;

          return new PositionedToken(kind, this.GetLexeme(), 0, start, this.position, startLineStart, startLine, lineStart, line);
        }

        object number = this.GetLexeme();

        try 
        {
          if (number != null)
          {
            // The lexeme is parsed as a decimal with invariant rules, swapping in the lexer's
            // separator when it differs from the invariant one; with the invariant separator, 12.5
            // becomes the decimal 12.5.
            if (this.GetDecimalSeparator() == NumberFormatInfo.InvariantInfo.NumberDecimalSeparator)
              number = Convert.ToDecimal(number, NumberFormatInfo.InvariantInfo);
            else
            {
              NumberFormatInfo format = (NumberFormatInfo)NumberFormatInfo.InvariantInfo.Clone();
              format.NumberDecimalSeparator = this.GetDecimalSeparator();
              number = Convert.ToDecimal(number, format);
            }
          }
        }
        catch {}

        // When parsing throws, e.g. on digits too many for a decimal, the token keeps the lexeme
        // string as its value.
        return new PositionedToken(TokenKind.e, number, 0, start, this.position, startLineStart, startLine, lineStart, line);
      }

      // Handle alpha identifiers
      if (char.IsLetter(ch) || ch == '_' || ch == this.identifierChar1 || ch == this.identifierChar2)
      {
        LexerOptions savedOptions = this.options;
        // Options are cleared during the scan so that FillBuffer saves the text across a refill
        // and GetLexeme returns it, since the keyword lookup needs the name. The finally block
        // restores them even when scanning throws.
        this.options = 0;

        try 
        {
          // The '-' test reads the saved copy because the field is cleared here; with
          // LexerOptions.m a hyphen continues the name.
          do 
          {
            this.Advance();

            if (this.lexemeBuilder != null)
              this.lexemeBuilder.Append(ch);

            ch = this.PeekChar();
          } while (char.IsLetterOrDigit(ch) || 
            ch == '_' || ch == this.identifierChar1 || ch == this.identifierChar2 || 
            ((ch == '-') && ((savedOptions & LexerOptions.m) == LexerOptions.m)));

          lexeme = this.GetLexeme();
        } 
        finally 
        {
          this.options = savedOptions;
        }

        object code; 

        if ((this.options & LexerOptions.e) != 0)
        {
          lexeme = lexeme.ToUpper(this.culture);
          // The lookup key is always the upper-cased name, so keyword table keys must be upper
          // case to match. The returned lexeme keeps its source case unless e or f is set.
          code = this.keywords[lexeme];
        }
        else
        {
          code = this.keywords[lexeme.ToUpper(this.culture)];

          if ((this.options & LexerOptions.f) != 0) 
            lexeme = lexeme.ToLower(this.culture);
        }

        TokenKind kind = TokenKind.c;

        // A keyword comes out as kind c with its table code; any other name comes out as kind d
        // with code 0.
        if (code == null)
        {
          code = 0;
          kind = TokenKind.d;
        }

        return new PositionedToken(kind, lexeme, (int)code, start, this.position, startLineStart, startLine, lineStart, line);
      }

      // Handle symbols
      lexeme = this.PeekString(this.symbolLength);
      // Longest match first: up to symbolLength chars are tried, dropping one char at a time.
      // Example: with < and <= known, input <=> tries <=>, then <= matches and two chars are
      // consumed.
      int length = lexeme.Length;

      while (length > 0)
      {
        // Check symbol
        object symbolCode = (this.valueResolver == null) ? this.symbols[lexeme] : this.valueResolver(lexeme);

        // When a value resolver is set the symbol table is not consulted, and any non-null result
        // is cast to int as the symbol code.
        if (symbolCode != null)
        {
          this.Skip(length);
          return new PositionedToken(TokenKind.b, lexeme, (int)symbolCode, start, this.position, startLineStart, startLine, lineStart, line);
        }

        length--;
        lexeme = lexeme.Substring(0, length);
      }

      // A char that matches nothing is consumed alone and returned as kind a with the char as its
      // value.
      return new PositionedToken(TokenKind.a, this.ReadChar(), 0, start, this.position, startLineStart, startLine, lineStart, line);
    }

    /// <summary>
    /// A lone LF or CR is one line break, and so is CR LF. For CR LF the LF is consumed here and ch
    /// becomes LF; the CR goes to the builder, so the caller's append of ch completes the pair.
    /// </summary>
    private bool IsNewLine(ref char ch)
    {
      if (ch == '\n')
        return true;

      if (ch == '\r')
      {
        StringBuilder builder = this.lexemeBuilder;

        if (this.PeekChar() == '\n') 
        {
          this.Skip(1);

          if (builder != null)
            builder.Append(ch);

          ch = '\n';
        }
        return true; 
      }

      return false;
    }

    /// <summary>
    /// Reads raw text from the current token's end up to, but not including, the first place where
    /// any terminator starts, or to the end of input, without tokenizing what lies between. The
    /// result becomes the current token, of kind b with code 0, and any peeked token is dropped.
    /// Terminators are tested in order at every char; with none given, everything left is read.
    /// </summary>
    public Token ReadUntil(params string[] terminators)
    {
      if (this.text == null)
        return Token.EndOfInput;

      this.previousToken = this.currentToken;
      this.peekedToken = null;

      int startLineStart = this.currentToken.GetLineStart();
      int startLine = this.currentToken.GetLine();
      int lineStart = startLineStart;
      int line = startLine;

      // As in ReadToken, a string source restarts at the current token's end.
      if (this.reader == null) 
        this.bufferIndex = this.position = this.currentToken.EndPos;

      int start = this.position;
      this.lexemeStart = this.bufferIndex;
      this.lexemeTrim = 0;
      this.lexemeBuilder = null;

      char ch = this.PeekChar();

      // Handle eof
      if (ch == EndOfText && this.AtEnd())
      {
        if (this.reader != null) 
          this.reader.Close();

        return new PositionedToken(TokenKind.j, "", 0, start, start, startLineStart, startLine, lineStart, line);
      }

      do
      {
        bool found = false;

        foreach (string terminator in terminators)
        {
          if (this.LookingAt(terminator))
          {
            found = true;
            break;
          }
        }

        if (found)
          break;

        ch = this.ReadChar();

        if (this.IsNewLine(ref ch))
        {
          line++;
          lineStart = this.position;
        }
        else if (ch == EndOfText && this.AtEnd())
        {
          break;
        }

        if (this.lexemeBuilder != null)
          this.lexemeBuilder.Append(ch);
      } while (true);

      this.currentToken = new PositionedToken(TokenKind.b, this.GetLexeme(), 0, start, this.position, startLineStart, startLine, lineStart, line);
      return this.currentToken;
    }

    /// <summary>
    /// Scans the next token once and caches it. Repeated calls return the same token until
    /// NextToken takes it or ReadUntil discards it.
    /// </summary>
    public Token PeekToken()
    {
      if (this.peekedToken == null) 
        this.peekedToken = this.ReadToken(this.currentToken);

      return this.peekedToken;
    }

    public Token CurrentToken()
    {
      return this.currentToken;
    }

    public bool HasNoInput()
    {
      // text is null only when no string was given and no block has been read from a reader.
      return (this.text == null);
    }

    public string GetSourceText()
    {
      // For a reader source text holds only the current buffer window, so an empty string is
      // returned instead.
      if (this.reader != null) 
        return "";

      return this.text;
    }

    public void SetSourceText(string value)
    {
      // Setting a string drops any reader, and Reset rewinds all tokens and positions.
      this.text = value;
      this.reader = null;
      this.Reset();
    }

    public TextReader GetReader()
    {
      return this.reader;
    }

    public void SetReader(TextReader value)
    {
      // Clearing text makes Reset read the first block from the new reader.
      this.reader = value;
      this.text = null;
      this.Reset();
    }

    public string GetStringDelimiters()
    {
      return new string(this.stringDelimiters);
    }

    public void SetStringDelimiters(string value)
    {
      // Each char of the string becomes a delimiter; an empty string leaves no string delimiters.
      this.stringDelimiters = value.ToCharArray();
    }

    public int GetSymbolLength()
    {
      return this.symbolLength;
    }

    public void SetSymbolLength(int value)
    {
      // Caps how many chars the symbol branch looks ahead; the field starts at 3, the same as
      // DefaultSymbolLength.
      this.symbolLength = value;
    }

    public Hashtable GetKeywordTable()
    {
      return this.keywords;
    }

    public Hashtable GetSymbolTable()
    {
      return this.symbols;
    }

    public ValueResolver GetValueResolver()
    {
      return this.valueResolver;
    }

    public void SetValueResolver(ValueResolver value)
    {
      if (this.valueResolver != value)
        this.valueResolver = value;
    }

    public char[] GetIdentifierChars()
    {
      // '\0' marks an unused slot, so the array holds only the chars that are set.
      if ((this.identifierChar1 == '\0') && (this.identifierChar2 == '\0'))
        return new char[0];

      if (this.identifierChar2 == '\0')
        return new char[]{this.identifierChar1};

      return new char[]{this.identifierChar1, this.identifierChar2};
    }

    public void SetIdentifierChars(char[] value)
    {
      if (value == null)
        throw new ArgumentNullException("value");

      // Unused slots are set to '\0', and more than two chars are refused.
      switch (value.Length) 
      {
        case 0:
          this.identifierChar1 = '\0';
          this.identifierChar2 = '\0';
          break;
        case 1:
          this.identifierChar1 = value[0];
          this.identifierChar2 = '\0';
          break;
        case 2:
          this.identifierChar1 = value[0];
          this.identifierChar2 = value[1];
          break;
        default:            
          throw new ArgumentException("Lexer does not support more than two custom identifier chars.", "value");
      }
    }

    public string GetQuoteChar()
    {
      return this.quoteChar.ToString();
    }

    public void SetQuoteChar(string value)
    {
      // An empty or null value stores EndOfText; the end-of-input check in ReadToken runs before
      // the quote tests.
      if ((value == null) || (value == string.Empty))
      {
        this.quoteChar = EndOfText;
        return;
      }

      this.quoteChar = value[0];
    }

    public string GetAltQuoteChar()
    {
      return this.altQuoteChar.ToString();
    }

    public void SetAltQuoteChar(string value)
    {
      if ((value == null) || (value == string.Empty))
      {
        this.altQuoteChar = EndOfText;
        return;
      }

      this.altQuoteChar = value[0];
    }

    public string GetEscapeChar()
    {
      // Returns the closing char for names opened with altQuoteChar.
      return this.altQuoteCloseChar.ToString();
    }

    public void SetEscapeChar(string value)
    {
      if ((value == null) || (value == string.Empty))
      {
        this.altQuoteCloseChar = EndOfText;
        return;
      }

      // Sets the closing char for names opened with altQuoteChar.
      this.altQuoteCloseChar = value[0];
    }

    public string[] GetLineComments()
    {
      return this.lineComments;
    }

    public void SetLineComments(string[] value)
    {
      // The array is stored as given and must not be null, since ReadToken reads its Length.
      this.lineComments = value;
    }

    public string GetBlockCommentStart()
    {
      return this.blockCommentStart;
    }

    public void SetBlockCommentStart(string value)
    {
      // Must be neither null nor empty, since ReadToken passes it to Match, which reads its length
      // and first char.
      this.blockCommentStart = value;
    }

    public string GetBlockCommentEnd()
    {
      return this.blockCommentEnd;
    }

    public void SetBlockCommentEnd(string value)
    {
      this.blockCommentEnd = value;
    }

    public string GetDecimalSeparator()
    {
      return this.decimalSeparator;
    }

    public void SetDecimalSeparator(string value)
    {
      // The number branch uses this both to find the fraction and to parse it; a null or empty
      // value never matches, so numbers are then read without a fraction.
      this.decimalSeparator = value;
    }
  }
}
