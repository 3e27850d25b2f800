/*
 * Splits source text, given as a string or read from a TextReader, into tokens: whitespace,
 * comments, string literals, quoted and plain identifiers, parameters, numbers, keywords,
 * operators and end of file. NextToken and PeekToken call ScanToken, which resumes where the given
 * token ended and builds a ValueToken; one peeked token is cached between them. In reader mode,
 * text holds only an 8192-char window that FillBuffer refills, so bufferIndex indexes the window
 * while position counts characters from the start of the input. The constructor reads delimiters
 * from the symbol table, the Get/Set accessors can change them later, and LexerOptions flags
 * choose what is skipped, kept or case-folded. MarkTokenStart, EndCapture and GetTextSince collect
 * raw text across refills, and ScanUntil reads raw text up to a terminator.
 */
using System;
using System.Collections;
using System.Text;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;

namespace Devart.Common {
  internal sealed partial class Lexer {
    #region Constants Declaration

    public const int DefaultCustomTokenLength = 3;
    private const int BufferLength = 8192;
    /// <summary>
    /// Returned by the read helpers when no character is available; callers confirm with
    /// IsEndOfStream, because the same char can occur in real text. The quote setters also store it
    /// for an empty or null value.
    /// </summary>
    private const char NullChar = '\uFFFF';
    #endregion

    #region Fields Declaration

    /// <summary>
    /// In string mode this is the whole source; in reader mode it is the current buffer window,
    /// replaced by every FillBuffer.
    /// </summary>
    private string text;
    /// <summary>
    /// Absolute character offset from the start of the input, kept across refills; token start and
    /// end offsets are taken from it.
    /// </summary>
    private int position;
    private TextReader reader;
    /// <summary>
    /// Count of valid chars in text. In reader mode, a window filled to exactly 8192 is how the
    /// helpers decide that the reader may still hold more.
    /// </summary>
    private int bufferLength;
    private int bufferIndex;
    /// <summary>
    /// Index in text where the current token's value begins; moved forward past opening quotes,
    /// prefixes or skipped whitespace and comments.
    /// </summary>
    private int valueStart;
    /// <summary>
    /// Chars cut from the end of the value substring, set to 1 to drop a closing quote.
    /// </summary>
    private int valueTrim;
    /// <summary>
    /// -1 when no capture is active; otherwise the window index where captured text begins.
    /// </summary>
    private int captureStart;
    /// <summary>
    /// Non-null only after a refill happened inside a token; the scan loops then append each char
    /// here, because the substring of the old window is gone.
    /// </summary>
    private StringBuilder valueBuilder;
    private StringBuilder captureBuilder;
    private LexerOptions options;
    private Hashtable symbols;
    private Hashtable keywords;
    /// <summary>
    /// Each char here opens a string literal that the same char closes.
    /// </summary>
    private char[] quoteChars;
    /// <summary>
    /// quoteChar opens and closes a quoted identifier; altQuoteChar opens one that bracketQuoteChar
    /// closes.
    /// </summary>
    private char quoteChar;
    private char altQuoteChar;
    private char bracketQuoteChar;
    private char parameterPrefix;
    private string[] lineCommentStarts;
    private string blockCommentStart;
    private string blockCommentEnd;
    private string nonCommentPrefix;
    private string decimalSeparator;
    /// <summary>
    /// Extra chars accepted inside identifiers and parameters; '\0' marks an unused slot.
    /// </summary>
    private char identifierChar1;
    private char identifierChar2;
    /// <summary>
    /// Longest operator length tried by ScanToken before it falls back to shorter prefixes.
    /// </summary>
    private int customTokenLength;
    private TokenInfo current;
    private TokenInfo previous;
    private TokenInfo peeked;
    /// <summary>
    /// When set, it replaces the symbol table lookup for operators.
    /// </summary>
    private ValueFactory keywordResolver;
    /// <summary>
    /// True while a string is scanned under DiscardStrings, so FillBuffer does not start a
    /// valueBuilder for it.
    /// </summary>
    private bool discardValue;

    private System.Globalization.CompareInfo compareInfo;
    private System.Globalization.CultureInfo culture;

    #endregion Fields Declaration

    #region Constructors

    // Base constructor
    private Lexer(Hashtable symbols, Hashtable keywords, LexerOptions options) {
      // Defaults, used whenever the symbol table has no entry for a setting.
      this.quoteChars = new char[] {'\''};
      this.quoteChar = '"';
      this.altQuoteChar = '"';
      this.bracketQuoteChar = '"';
      this.lineCommentStarts = new string[] {"--"};
      this.blockCommentStart = "/*";
      this.blockCommentEnd = "*/";
      this.nonCommentPrefix = null;
      this.decimalSeparator = System.Globalization.NumberFormatInfo.InvariantInfo.NumberDecimalSeparator;
      this.identifierChar1 = '$';
      this.identifierChar2 = '#';
      this.customTokenLength = DefaultCustomTokenLength;
      
      this.discardValue = false;
      this.compareInfo = System.Globalization.CultureInfo.CurrentCulture.CompareInfo;
      this.culture = System.Globalization.CultureInfo.CurrentCulture;
      // Initialize instance properties
      this.options = options;
      this.symbols = symbols;
      this.keywords = keywords;

      // Initialize custom comment strings and identifier chars
      int i = 0;
      // No capture is active until MarkTokenStart is called.
      this.captureStart = -1;
      // Symbol table entries whose integer value is one of the codes below set a delimiter from
      // their key; entries with any other value are left for operator lookup. Enumeration order is
      // that of the Hashtable.
      IEnumerator enumerator = symbols.GetEnumerator();
      while (enumerator.MoveNext()) {
        DictionaryEntry item = (DictionaryEntry) enumerator.Current;
        // Each value must be a boxed int, otherwise the cast throws.
        switch ((int)item.Value) {
          case 10001 :
            this.quoteChars = ((string)item.Key).ToCharArray();
            break;
          case 10008 :
            // Only the first char of the key is used, so an empty key throws.
            this.parameterPrefix = ((string)item.Key)[0];
            break;
          case 10002 :
            this.quoteChar = ((string)item.Key)[0];
            break;
          case 10003 :
            this.altQuoteChar = ((string)item.Key)[0];
            break;
          case 10004 :
            this.bracketQuoteChar = ((string)item.Key)[0];
            break;
          case 10005 :
            // The first matching entry replaces the default "--" array; each later one grows the
            // array by copying, so every such entry is kept.
            if (++i == 1)
              this.lineCommentStarts = new string[] {item.Key.ToString()};
            else {
              string[] newStrings = new string[i];
              this.lineCommentStarts.CopyTo(newStrings, 0);
              newStrings[i-1] = item.Key.ToString();
              this.lineCommentStarts = newStrings;
            }
            break;
          case 10006 :
            this.blockCommentStart = (string)item.Key;
            break;
          case 10007 :
            this.blockCommentEnd = (string)item.Key;
            break;
          case 10009 :
            this.nonCommentPrefix = (string)item.Key;
            break;
        }
      }
    }

    /// <summary>
    /// Reset reads the first block from the reader, because text is still null here.
    /// </summary>
    public Lexer(TextReader reader, ValueFactory keywordResolver, Hashtable symbols, Hashtable keywords, LexerOptions options) : this(symbols, keywords, options) {
      this.reader = reader;
      this.keywordResolver = keywordResolver;
      this.Reset();
    }

    /// <summary>
    /// Uses the default symbol and keyword tables from SqlTokens.
    /// </summary>
    public Lexer(string text, LexerOptions options) : this(text, SqlTokens.SymbolTokens, SqlTokens.KeywordTokens, options) {
    }

    public Lexer(string text, Hashtable symbols, Hashtable keywords, LexerOptions options) : this(symbols, keywords, options) {
      this.text = text;
      this.Reset();
    }

    public Lexer(TextReader reader, LexerOptions options) : this(reader, SqlTokens.SymbolTokens, SqlTokens.KeywordTokens, options) {
    }

    public Lexer(TextReader reader, Hashtable symbols, Hashtable keywords, LexerOptions options) : this(symbols, keywords, options) {
      this.reader = reader;
      this.Reset();
    }

    #endregion Constructors

    #region Properties 

    [SpecialName]
    public System.Globalization.CultureInfo GetCulture() {
      return this.culture;
    }

    [SpecialName]
    public void SetCulture(CultureInfo value) {
      this.culture = value;
      this.compareInfo = this.culture.CompareInfo;
    }

    [SpecialName]
    public TokenInfo GetCurrentToken() {
      return this.current;
    }

    [SpecialName]
    public bool IsSourceNull() {
      return this.text == null;
    }

    [SpecialName]
    public string GetSourceText() {
      if (this.reader != null)
        return "";
      else
        return this.text;
    }

    [SpecialName]
    public void SetSourceText(string value) {
      this.text = value;
      this.reader = null;
      this.Reset();
    }

    [SpecialName]
    public TextReader GetReader() {
      return this.reader;
    }

    [SpecialName]
    public void SetReader(TextReader value) {
      this.reader = value;
      this.text = null;
      this.Reset();
    }

    [SpecialName]
    public string GetQuoteChars() {
      return new string(this.quoteChars);
    }

    [SpecialName]
    public void SetQuoteChars(string value) {
      this.quoteChars = value.ToCharArray();
    }

    [SpecialName]
    public int GetCustomTokenLength() {
      return this.customTokenLength;
    }

    [SpecialName]
    public void SetCustomTokenLength(int value) {
      this.customTokenLength = value;
    }

    [SpecialName]
    public Hashtable GetKeywordTable() {
      return this.keywords;
    }

    [SpecialName]
    public Hashtable GetSymbolTable() {
      return this.symbols;
    }

    [SpecialName]
    public ValueFactory GetKeywordResolver() {
      return this.keywordResolver;
    }

    [SpecialName]
    public void SetKeywordResolver(ValueFactory value) {
      this.keywordResolver = value;
    }

    [SpecialName]
    public char[] GetCustomIdentifierChars() {
      if (this.identifierChar1 == '\0' && this.identifierChar2 == '\0')
        return new char[0];
      else if (this.identifierChar2 == '\0')
        return new char[] {this.identifierChar1};
      else
        return new char[] {this.identifierChar1, this.identifierChar2};
    }

    [SpecialName]
    public void SetCustomIdentifierChars(char[] value) {
      if (value == null)
        throw new ArgumentNullException("value");
      switch (value.Length) {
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

    [SpecialName]
    public string GetQuoteChar() {
      return this.quoteChar.ToString();
    }

    [SpecialName]
    public void SetQuoteChar(string value) {
      if (value == null || value == string.Empty)
        this.quoteChar = NullChar;
      else
        this.quoteChar = value[0];
    }

    [SpecialName]
    public string GetAltQuoteChar() {
      return this.altQuoteChar.ToString();
    }

    [SpecialName]
    public void SetAltQuoteChar(string value) {
      if (value == null || value == string.Empty)
        this.altQuoteChar = NullChar;
      else
        this.altQuoteChar = value[0];
    }

    [SpecialName]
    public string GetBracketQuoteChar() {
      return this.bracketQuoteChar.ToString();
    }

    [SpecialName]
    public void SetBracketQuoteChar(string value) {
      if (value == null || value == string.Empty)
        this.bracketQuoteChar = NullChar;
      else
        this.bracketQuoteChar = value[0];
    }

    [SpecialName]
    public string[] GetLineCommentStarts() {
      return this.lineCommentStarts;
    }

    [SpecialName]
    public void SetLineCommentStarts(string[] value) {
      this.lineCommentStarts = value;
    }

    [SpecialName]
    public string GetBlockCommentStart() {
      return this.blockCommentStart;
    }

    [SpecialName]
    public void SetBlockCommentStart(string value) {
      this.blockCommentStart = value;
    }

    [SpecialName]
    public string GetBlockCommentEnd() {
      return this.blockCommentEnd;
    }

    [SpecialName]
    public void SetBlockCommentEnd(string value) {
      this.blockCommentEnd = value;
    }

    [SpecialName]
    public string GetDecimalSeparator() {
      return this.decimalSeparator;
    }

    [SpecialName]
    public void SetDecimalSeparator(string value) {
      this.decimalSeparator = value;
    }

    #endregion Properties


    #region Methods Declaration

    /// <summary>
    /// Sets current and previous to the empty token and clears the peek cache, so scanning restarts
    /// from that token. In reader mode the first block is read only when text is null; in string
    /// mode bufferLength is the text length, or 0 for null.
    /// </summary>
    public void Reset() {
      this.previous = this.current = TokenInfo.EmptyToken;
      this.peeked = null;
      this.bufferIndex = 0;
      this.position = 0;
      this.valueStart = 0;
      this.valueBuilder = null;
      if (this.reader != null) {
        if (this.text == null) {
          this.bufferLength = 0;
          this.FillBuffer();
        }
      } else {
        this.bufferLength = this.text == null ? 0 : this.text.Length;
      }
    }

    public TokenInfo PreviousToken() {
      return this.previous;
    }

    /// <summary>
    /// A cached peek is used as it is, so the same token is never scanned twice.
    /// </summary>
    public TokenInfo NextToken() {
      this.previous = this.current;
      if (this.peeked != null) {
        this.current = this.peeked;
        this.peeked = null;
      } else
        this.current = this.ScanToken(this.current);
      return this.current;
    }

    /// <summary>
    /// Scans from current without moving it; repeated calls return the same token until NextToken
    /// takes it.
    /// </summary>
    public TokenInfo PeekToken() {
      if (this.peeked == null)
        this.peeked = this.ScanToken(this.current);
      return this.peeked;
    }

    #endregion Methods Declaration

    #region Stream Access Helpers

    /// <summary>
    /// Before text is replaced, any value or capture in progress is saved, and unread chars are
    /// moved to the front of the new window. Example: bufferLength 8192 and bufferIndex 8190 move 2
    /// chars and read up to 8190 more.
    /// </summary>
    private void FillBuffer() {
      if (this.reader == null)
        return;

      if (this.valueBuilder == null) {
        // Starts valueBuilder with the chars of the token already consumed, unless values are
        // discarded; otherwise valueStart goes back to 0, the start of the next window.
        if (this.valueStart < this.bufferIndex && (this.options & LexerOptions.DiscardValues) == 0 && !this.discardValue)
          this.valueBuilder = new System.Text.StringBuilder(this.text.Substring(this.valueStart, this.bufferIndex - this.valueStart));
        else
          this.valueStart = 0;
      }

      // An active builder gets the consumed part of the old window; otherwise a builder is started
      // from captureStart, or captureStart moves to 0.
      if (this.captureStart >= 0) {
        if (this.captureBuilder != null)
          this.captureBuilder.Append(this.text, 0, this.bufferIndex);
        else {
          if (this.captureStart < this.bufferIndex)
            this.captureBuilder = new System.Text.StringBuilder(this.text.Substring(this.captureStart, this.bufferIndex - this.captureStart));
          else
            this.captureStart = 0;
        }
      }

      char[] chars = new char[8192];
      if (this.bufferIndex < this.bufferLength) {
        // Unread chars with bufferIndex 0 mean the whole window is unconsumed and nothing can be
        // moved out, so it throws.
        if (this.bufferIndex == 0)
          throw new System.ArgumentException("'CharBufferCapacity' to small.");

        // Keep the unprocessed rest of the buffer
        this.bufferLength -= this.bufferIndex;
        this.text.CopyTo(this.bufferIndex, chars, 0, this.bufferLength);
      } else {
        this.bufferLength = 0;                                                                  
      }

      // A read that leaves bufferLength under 8192 marks the last block, and later helpers stop
      // trying to refill.
      this.bufferLength += this.reader.ReadBlock(chars, this.bufferLength, 8192 - this.bufferLength);

      // The new string is always 8192 chars long, including an unused '\0' tail; only bufferLength
      // bounds the valid part.
      this.text = new string(chars);
      this.bufferIndex = 0;
    }

    /// <summary>
    /// Refills only a full window, since a shorter window means the reader was already drained.
    /// </summary>
    private char PeekChar() {
      if (this.bufferIndex < this.bufferLength)
        return this.text[this.bufferIndex];
      else {
        if (this.bufferLength == 8192) {
          this.FillBuffer();
          if (this.bufferIndex < this.bufferLength)
            return this.text[this.bufferIndex];
        }
        return NullChar;
      }
    }

    /// <summary>
    /// After a refill bufferIndex is 0, so the adjusted offset equals the original offset.
    /// </summary>
    private char PeekCharAt(int offset) {
      int index = this.bufferIndex + offset;
      if (index < this.bufferLength)
        return this.text[index];
      else {
        if (this.bufferLength == 8192) {
          this.FillBuffer();

          offset = offset + this.bufferIndex;
          if (offset < this.bufferLength)
            return this.text[offset];
        }
        return NullChar;
      }
    }

    /// <summary>
    /// Returns up to length chars and fewer near the end; for example, length 3 with 2 chars left
    /// returns those 2.
    /// </summary>
    private string PeekString(int length) {
      if (this.bufferIndex + length <= this.bufferLength) {
        return this.text.Substring(this.bufferIndex, length);
      }
      else {
        if (this.bufferLength == 8192)
          this.FillBuffer();
          
        // Length of the rest of the buffer
        int rest = this.bufferLength - this.bufferIndex;
        if (length <= rest)
          return this.text.Substring(this.bufferIndex, length);
        else
          return this.text.Substring(this.bufferIndex, rest);
      }
    }

    /// <summary>
    /// Moves both the window index and the absolute position by one.
    /// </summary>
    private char ReadChar() {
      if (this.bufferIndex < this.bufferLength) {
        this.position++;
        return this.text[this.bufferIndex++];
      }
      else {
        if (this.bufferLength == 8192) {
          this.FillBuffer();

          if (this.bufferIndex < this.bufferLength) {
            this.position++;
            return this.text[this.bufferIndex++];
          }
        }
        return NullChar;
      }
    }

    private void SkipChar() {
      if (this.bufferIndex < this.bufferLength) {
        this.position++;
        this.bufferIndex++;
      }
      else {
        if (this.bufferLength == 8192) {
          this.FillBuffer();
          this.position++;
          this.bufferIndex++;
        }
      }
    }

    /// <summary>
    /// True only when no chars remain and a refill, when possible, read none; this tells a real
    /// NullChar in the text apart from the end.
    /// </summary>
    private bool IsEndOfStream() {
      if (this.bufferIndex < this.bufferLength)
        return false;
      else {
        if (this.bufferLength == 8192) {
          this.FillBuffer();
          return this.bufferIndex >= this.bufferLength;
        }
        return true;
      }
    }

    /// <summary>
    /// Refills first if the window holds fewer chars than value needs. The first char is compared
    /// as a quick test, then compareInfo does a culture comparison with CompareOptions.None; on a
    /// match the chars are consumed.
    /// </summary>
    private bool SkipIfMatches(string value) {
      int length = value.Length;

      if (this.bufferLength - this.bufferIndex < length && this.bufferLength == 8192)
        this.FillBuffer();

      if (this.bufferLength - this.bufferIndex >= length && this.text[this.bufferIndex] == value[0] ) {
        if (this.compareInfo.Compare(this.text, this.bufferIndex, length, value, 0, length, System.Globalization.CompareOptions.None) == 0) {
          this.position += length;
          this.bufferIndex += length;
          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// Same test as SkipIfMatches but nothing is consumed; null or empty returns false. Used for
    /// the decimal separator and the ScanUntil terminators.
    /// </summary>
    private bool Matches(string value) {
      if(value == null || value.Length == 0)
        return false;

      int length = value.Length;
      if (this.bufferLength - this.bufferIndex < length && this.bufferLength == 8192)
        this.FillBuffer();

      if (this.bufferLength - this.bufferIndex >= length && this.text[this.bufferIndex] == value[0] )
        return (this.compareInfo.Compare(this.text, this.bufferIndex, length, value, 0, length, System.Globalization.CompareOptions.None) == 0);
      else
        return false;
    }

    /// <summary>
    /// Clamps to the chars available, so skipping past the end stops at the end.
    /// </summary>
    private void Skip(int count) {
      if (this.bufferLength - this.bufferIndex < count && this.bufferLength == 8192)
        this.FillBuffer();

      int skipCount = Math.Min(this.bufferLength - this.bufferIndex, count);
      this.position += skipCount;
      this.bufferIndex += skipCount;
    }

    /// <summary>
    /// Substring from valueStart to bufferIndex less valueTrim; for example valueStart 5,
    /// bufferIndex 10, valueTrim 1 gives 4 chars. A builder, once started, is used even under
    /// DiscardValues.
    /// </summary>
    private string GetTokenValue() {
      if (this.valueBuilder == null) {
        if ((this.options & LexerOptions.DiscardValues) != 0)
          return null;
        else
          return this.text.Substring(this.valueStart, this.bufferIndex - this.valueStart - this.valueTrim);
      }
      else
        return this.valueBuilder.ToString(0, this.valueBuilder.Length);
    }
    #endregion


    #region Lookbehind

    public void MarkTokenStart() {
      // Turns the current token's absolute LastIndex into a window index; for example bufferIndex
      // 100, position 8292, LastIndex 8290 gives 98.
      this.captureStart = this.bufferIndex - (this.position - this.GetCurrentToken().LastIndex);
      if (this.peeked != null) {
        // With a peeked token its EndColumn is used. A negative result means the start lies in an
        // earlier window, so the builder is seeded from the first -captureStart chars of the
        // peeked token's text.
        this.captureStart = this.bufferIndex - (this.position - this.peeked.EndColumn);
        if (this.captureStart < 0) {
          // Stream already cut
          this.captureBuilder = new System.Text.StringBuilder(this.peeked.ToString(), 0, -this.captureStart, this.text.Length);
          this.captureStart = 0;
        }
      }
    }

    /// <summary>
    /// Acts only while a builder is active, restarting it empty at window index 0.
    /// </summary>
    public void ResetCapture() {
      if (this.captureBuilder != null) {
        this.captureBuilder = new System.Text.StringBuilder(this.text.Length);
        this.captureStart = 0;
      }
    }

    /// <summary>
    /// Drops trimLength chars from the end. Builder mode first appends the current window up to
    /// bufferIndex; both paths end the capture by setting captureStart to -1.
    /// </summary>
    public string EndCapture(int trimLength) {
      string rs;
      if (this.captureBuilder == null)
        rs = this.text.Substring(this.captureStart, this.bufferIndex - this.captureStart - trimLength);
      else {
        if (this.bufferIndex > 0)
          this.captureBuilder.Append(this.text.Substring(0, this.bufferIndex));
          
        rs = this.captureBuilder.ToString(0, this.captureBuilder.Length - trimLength);
        this.captureBuilder = null;
      }
      this.captureStart = -1;
      return rs;
    }

    public string GetTextSince(TokenInfo token) {
      // The trim is the distance from the token's EndColumn to the current position; for example
      // position 120 and EndColumn 115 cut the last 5 chars.
      return this.EndCapture(this.position - token.EndColumn);
    }

    #endregion

    #region Special Methods

    /// <summary>
    /// In string mode scanning rewinds to the token's LastIndex; in reader mode it goes on from the
    /// stream's current place. Position counts line breaks and Line holds the offset after the
    /// latest break; their values at the token start and at its end are both stored in the token.
    /// </summary>
    private TokenInfo ScanToken(TokenInfo token) {
      if (this.text == null)
        return TokenInfo.NullToken;
      
      // Initial values of position of the old token
      int LastLine = token.Begin();
      int LastPosition = token.Extra();
      // Initial values of position of the new token
      int Line = LastLine;
      int Position = LastPosition;
      // With SplitWhitespaceAtNewLine a whitespace run ends right after a line break that a
      // visible char follows.
      bool isClearPrefix = (this.options & LexerOptions.SplitWhitespaceAtNewLine) != 0;
      
      if (this.reader == null)
        this.bufferIndex = this.position = token.LastIndex;

      // Save initial character index
      int InitialPosition = this.position;
      this.valueStart = this.bufferIndex;
      this.valueTrim = 0;

      this.valueBuilder = null;

      // True when a capture starts exactly at this token, so skipped whitespace can move
      // captureStart along and stay out of the capture.
      bool IsValueCopied = (this.captureBuilder == null && this.captureStart == this.bufferIndex);

      char c = PeekChar();
      bool rescan;
      // Repeats while whitespace or comments were skipped, so consecutive skipped runs are all
      // consumed before a real token is scanned.
      do {
        rescan = false;

        //----------------------------------- Skip white spaces and new lines -----------------
        if (c == NullChar && this.IsEndOfStream()) {
          // Close stream
          if (this.reader != null)
            this.reader.Close();

          // End of input gives an EndOfFile token with an empty value and zero length, and closes
          // the reader.
          return new ValueToken(TokenType.EndOfFile, "", 0, InitialPosition, InitialPosition, LastLine, LastPosition, Line, Position);
        }

        // Every char up to ' ', control chars included, counts as whitespace.
        if (c <= ' ') {
          bool isNoCLRF = (this.options & LexerOptions.SkipWhitespace) != 0;
          while (true) {
            SkipChar();
            
            // A CR followed by LF is not counted here, so the pair adds one to Position, counted
            // at the LF.
            if (NewLine(ref c)) {
              Position++;
              Line = this.position;
              // This return comes before the SkipWhitespace check below, so a whitespace token is
              // returned even when SkipWhitespace is set.
              if (isClearPrefix && PeekChar() > ' ')
                return new ValueToken(TokenType.WhiteSpace, GetTokenValue(), 0, InitialPosition, this.position, LastLine, LastPosition, Line, Position);
            }

            // When whitespace is skipped, valueStart follows bufferIndex so that none of it
            // becomes part of the next token's value.
            if (isNoCLRF) {
              this.valueStart = this.bufferIndex;
              if (IsValueCopied)
                this.captureStart = this.bufferIndex;
            } else {
              if (this.valueBuilder != null)
                this.valueBuilder.Append(c);
            }
            c = PeekChar();
            if (c == NullChar && IsEndOfStream()) {
              break;
            }
            if (c > ' ')
              break;
          }
          
          if (isNoCLRF)
            this.valueBuilder = null;
        }

        // Whitespace was consumed: it is returned as a token, or, under SkipWhitespace, the token
        // start moves past it and the loop scans again.
        if (this.position > InitialPosition) {
          if ((this.options & LexerOptions.SkipWhitespace) == 0)
            return new ValueToken(TokenType.WhiteSpace, GetTokenValue(), 0, InitialPosition, this.position, LastLine, LastPosition, Line, Position);
          else {
            rescan = true;
            InitialPosition = this.position;
          }
        }

        // The first matching start in array order wins, so a start that is a prefix of another
        // must come after it.
        int i = 0;
        while (i < this.lineCommentStarts.Length) {
          string cmt = this.lineCommentStarts[i];

          if ( SkipIfMatches(cmt) ) {
            // With SkipComments set, the comment is dropped by moving valueStart along and the
            // loop scans again; without it, a Comment token is returned.
            bool isPreserveComments = (this.options & LexerOptions.SkipComments) != 0;

            rescan = true;
        
            if(isPreserveComments)
              this.valueStart = this.bufferIndex;
            else {
              if (this.valueBuilder != null)
                this.valueBuilder.Append(cmt);
            }
          
            // Scan one line
            c = this.ReadChar();
            // Reads up to and including the line break, or to the end of input, so "-- x\n" is
            // taken whole.
            while(true) {
              if (NewLine(ref c)) {
                Position++;
                Line = this.position;

                if(isPreserveComments) 
                  this.valueStart = this.bufferIndex;

                c = PeekChar();
                break;
              }

              c = this.ReadChar();
              if (c == NullChar) {
                if (IsEndOfStream())
                  break;
              }

              if(isPreserveComments)
                this.valueStart = this.bufferIndex;
              else {
                if (this.valueBuilder != null)
                  this.valueBuilder.Append(c);
              }
            }

            // A skipped comment moves the token start past it and discards any builder; otherwise
            // the value holds the marker and the line break.
            if (isPreserveComments) {
              InitialPosition = this.position;
              this.valueBuilder = null;
            }
            else
              return new ValueToken(TokenType.Comment, GetTokenValue(), 0, InitialPosition, this.position, LastLine, LastPosition, Line, Position);

            // One line comment is handled per pass; the do loop picks up any that follow.
            break;
          }

          i++;
        }
      
        // Where the text matches nonCommentPrefix, the matched chars are given back and the block
        // comment test is skipped for this pass.
        if (this.nonCommentPrefix != null && SkipIfMatches(this.nonCommentPrefix)) {
          this.position -= this.nonCommentPrefix.Length;
          this.bufferIndex -= this.nonCommentPrefix.Length;
        }
        else {
          // Block comments do not nest: the first blockCommentEnd, or the end of input, closes
          // them.
          if (SkipIfMatches(this.blockCommentStart)) {
            bool isPreserveComments = (this.options & LexerOptions.SkipComments) != 0;

            rescan = true;
            if (isPreserveComments)
              this.valueStart = this.bufferIndex;
            else {
              if (this.valueBuilder != null)
                this.valueBuilder.Append(this.blockCommentStart);
            }

            while(true) {
              if (SkipIfMatches(this.blockCommentEnd)) {
                c = PeekChar();
                if (isPreserveComments)
                  this.valueStart = this.bufferIndex;
                else {
                  if (this.valueBuilder != null)
                    this.valueBuilder.Append(this.blockCommentEnd);
                }
                break;
              }

              c = this.ReadChar();
              if (NewLine(ref c)) {
                Position++;
                Line = this.position;
              } else {
                if (c == NullChar) {
                  if (IsEndOfStream())
                    break;
                }
              }
              if (isPreserveComments) 
                this.valueStart = this.bufferIndex;
              else {
                if (this.valueBuilder != null)
                  this.valueBuilder.Append(c);
              }
            }

            // Skipped: the token start moves past the comment. Otherwise the Comment token
            // includes both markers.
            if (isPreserveComments)
              InitialPosition = this.position;
            else
              return new ValueToken(TokenType.Comment, GetTokenValue(), 0, InitialPosition, this.position, LastLine, LastPosition, Line, Position);
          }
        }

        // Start line values move to the state after skipped text, so the next token's start values
        // exclude it.
        LastPosition = Position;
        LastLine = Line;
      } while (rescan);

      // The opening char decides the closing one; an unterminated string ends quietly at end of
      // input.
      for(int i=0; i < this.quoteChars.Length; i++) {
        char customQuoteChar = this.quoteChars[i];
        if (c == customQuoteChar) {
          this.discardValue = (this.options & LexerOptions.DiscardStrings) != 0;

          this.SkipChar();
          // Without KeepStringQuotes the value starts after the opening quote.
          if ((this.options & LexerOptions.KeepStringQuotes) == 0)
            this.valueStart = this.bufferIndex;
          
          bool hasQuote = false;
          char oppositeQuote = '\0';

          // Special case of quoting with "Q" notation
          if ((this.options & LexerOptions.QuoteNotation) != 0 && this.current.Category == TokenType.Identifier && this.current.ToString().ToLower(System.Globalization.CultureInfo.InvariantCulture) == "q") {
            hasQuote = true;

            // Get the next character after the quote
            oppositeQuote = PeekChar();
            // A space, tab, CR or a second quote right after the opening quote turns Q quoting
            // off.
            if (oppositeQuote == customQuoteChar || oppositeQuote == ' ' || oppositeQuote == '\t' || oppositeQuote == '\r')
              hasQuote = false;
            else {
              if (oppositeQuote == '(')
                oppositeQuote = ')';
              else if (oppositeQuote == '[')
                oppositeQuote = ']';
              else if (oppositeQuote == '{')
                oppositeQuote = '}';
              else if (oppositeQuote == '<')
                oppositeQuote = '>';
            }
          }

          while (true) {
            c = this.ReadChar();
            if (NewLine(ref c)) {
              Position++;
              Line = this.position;
            }
            else {
              // The char after a backslash is read without being tested, so an escaped quote does
              // not end the string; both chars stay in the value.
              if (c == '\\' && (this.options & LexerOptions.BackslashEscapes) != 0) {
                if (this.valueBuilder != null)
                  this.valueBuilder.Append(c);
                c = this.ReadChar();
              }
              else {
                if (c == customQuoteChar) {
                  // A doubled quote stays doubled in the raw value and is collapsed after the
                  // loop.
                  if ((this.options & LexerOptions.DoubledStringQuotes) != 0 && PeekChar() == customQuoteChar) {
                    if (this.valueBuilder != null)
                      this.valueBuilder.Append(c);
                    c = this.ReadChar();
                  }
                  else {
                    if ((this.options & LexerOptions.KeepStringQuotes) != 0) {
                      if (this.valueBuilder != null)
                        this.valueBuilder.Append(c);
                    }
                    else {
                      // Drops the closing quote from the substring value.
                      this.valueTrim = 1;
                    }

                    // Inside Q quoting a quote char does not end the string until the closer has
                    // been seen before it.
                    if (hasQuote)
                      continue;
                    else
                      break;
                  }
                }
                else {
                  if (hasQuote && c == oppositeQuote && PeekChar() == customQuoteChar) {
                    hasQuote = false;
                  }
                  else {
                    if( c == NullChar ) {
                      if (IsEndOfStream())
                        break;
                    }
                  }
                }
              }
            }

            if (this.valueBuilder != null)
              this.valueBuilder.Append(c);
          }

          string str = null;
          if (!this.discardValue) {
            str = GetTokenValue();

            // Collapses every doubled quote in the value; for example 'it''s' gives "it's".
            if (str != null && (this.options & LexerOptions.DoubledStringQuotes) != 0)
              str = str.Replace(new string(customQuoteChar, 2), customQuoteChar.ToString());
          }
          else
            this.discardValue = false;

          // Value is null when strings are discarded; discardValue was reset so the next scan
          // keeps values.
          return new ValueToken(TokenType.String, str, 0, InitialPosition, this.position, LastLine, LastPosition, Line, Position);
        }
      }

      // With the default '"' for all three, quoteChar wins. If altQuoteChar is '[' and
      // bracketQuoteChar is ']', then [a b] gives identifier "a b".
      if (c == this.quoteChar || c == this.altQuoteChar) {
        char customQuoteChar = c == this.quoteChar ? this.quoteChar : this.bracketQuoteChar;

        this.SkipChar();
        bool isKeepQuotes = (this.options & LexerOptions.KeepIdentifierQuotes) != 0;
        
        if (!isKeepQuotes)
          this.valueStart = this.bufferIndex;

        bool isInnerQuoted = false;
        while (true) {
          c = this.ReadChar();
          if (c == customQuoteChar) {
            // Under DoubledIdentifierQuotes a doubled closer is content, not the end.
            if ((this.options & LexerOptions.DoubledIdentifierQuotes) != 0 && PeekChar() == customQuoteChar) {
              isInnerQuoted = true;
              if (this.valueBuilder != null)
                this.valueBuilder.Append(c);
              c = this.ReadChar();
            }
            else {
              if (isKeepQuotes) {
                if (this.valueBuilder != null)
                  this.valueBuilder.Append(c);
              }
              else
                this.valueTrim = 1;
              break;
            }
          }

          if(NewLine(ref c)) {
            Position++;
            Line = this.position;
          }
          else {
            if (c == NullChar) {
              if (IsEndOfStream())
                // End of stream
                break;
            }
          }
          
          if (this.valueBuilder != null)
            this.valueBuilder.Append(c);
        }

        string value = GetTokenValue();
        // Doubled closers are collapsed only when one was seen.
        if (value != null && (this.options & LexerOptions.DoubledIdentifierQuotes) != 0 && isInnerQuoted)
          value = value.Replace(new string(customQuoteChar, 2), customQuoteChar.ToString());

        return new ValueToken(TokenType.Identifier, value, 0, InitialPosition, this.position, LastLine, LastPosition, Line, Position);
      }

      // The prefix starts a parameter name made of letters, digits, '_' and the custom chars. The
      // prefix stays in the value only with KeepIdentifierQuotes; a lone prefix gives an empty
      // value.
      if (c == this.parameterPrefix) {
        this.SkipChar();
        if ((this.options & LexerOptions.KeepIdentifierQuotes) == 0)
          this.valueStart = this.bufferIndex;

        c = PeekChar();
        if (char.IsLetterOrDigit(c) || c == '_' || c == this.identifierChar1 || c == this.identifierChar2) {
          while (true) {
            SkipChar();
            if (this.valueBuilder != null)
              this.valueBuilder.Append(c);

            c = PeekChar();
            if (!(char.IsLetterOrDigit(c) || c == '_' || c == this.identifierChar1 || c == this.identifierChar2))
              break;
          }
        }

        string identifierValue = GetTokenValue();
        if (identifierValue != null && (this.options & LexerOptions.UpperCaseIdentifiers) != 0) {
          identifierValue = identifierValue.ToUpper(this.culture);
        } 
        else if (identifierValue != null && (this.options & LexerOptions.LowerCaseIdentifiers) != 0) {
          identifierValue = identifierValue.ToLower(this.culture);
        }
        
        return new ValueToken(TokenType.Identifier, identifierValue, 0, InitialPosition, this.position, LastLine, LastPosition, Line, Position);
      }

      // Digits, then a fraction only when the separator is followed by a digit: "12.5" is one
      // number, while "12.x" gives 12 and leaves '.' for the next token.
      if (c >= '0' && c <= '9') {
        while (true) {
          this.SkipChar();
          if (this.valueBuilder != null)
            this.valueBuilder.Append(c);

          c = PeekChar();
          if (!(c >= '0' && c <= '9'))
            break;
        }

        if (this.Matches(this.decimalSeparator)) {
          int separatorLength = this.decimalSeparator.Length;
          char c2 = this.PeekCharAt(separatorLength);

          if (c2 >= '0' && c2 <= '9') {
            if (this.valueBuilder != null)
              this.valueBuilder.Append(this.decimalSeparator);
            this.Skip(separatorLength);
            c = c2;
              
            while (true) {
              this.SkipChar();
              if (this.valueBuilder != null)
                this.valueBuilder.Append(c);

              c = PeekChar();

              if (!(c >= '0' && c <= '9'))
                break;
            }
          }
        }

        // A letter right after the digits starts a suffix that also accepts digits, '+' and '-',
        // so "1e+5" stays one NumberWithSuffix string, or an Identifier under
        // DigitLeadingIdentifiers.
        if (char.IsLetter(c)) {
          while (true) {
            this.SkipChar();
            if (this.valueBuilder != null)
              this.valueBuilder.Append(c);

            c = PeekChar();

            if (!((c >= '0' && c <= '9') || c == '-' || c == '+' || char.IsLetter(c)))
              break;
          }
          TokenType lexerTokenType = TokenType.NumberWithSuffix;
          if ((this.options & LexerOptions.DigitLeadingIdentifiers) == LexerOptions.DigitLeadingIdentifiers)
            lexerTokenType = TokenType.Identifier;
          return new ValueToken(lexerTokenType, GetTokenValue(), 0, InitialPosition, this.position, LastLine, LastPosition, Line, Position);
        }
        else {
          // Parses to decimal; on failure, such as a value too large for decimal, the exception is
          // ignored and the value stays the raw string.
          object numberVal = GetTokenValue();
          try {
            if (numberVal != null) {
              // An invariant '.' separator parses under the invariant culture. Any other separator
              // parses with that separator as the decimal separator.
              if (this.decimalSeparator == System.Globalization.NumberFormatInfo.InvariantInfo.NumberDecimalSeparator)
                numberVal = Convert.ToDecimal(numberVal, System.Globalization.NumberFormatInfo.InvariantInfo);
              else {
                // InvariantInfo is read-only, so a clone is changed instead.
                System.Globalization.NumberFormatInfo numberFormat = (System.Globalization.NumberFormatInfo)System.Globalization.NumberFormatInfo.InvariantInfo.Clone();
                numberFormat.NumberDecimalSeparator = this.decimalSeparator;
                numberVal = Convert.ToDecimal(numberVal, numberFormat);
              }
            }
          } catch {
          }
          return new ValueToken(TokenType.Number, numberVal, 0, InitialPosition, this.position, LastLine, LastPosition, Line, Position);
        }
      }
      else if( char.IsLetter(c) || c == '_' || c == this.identifierChar1 || c == this.identifierChar2) {
        // Options are cleared during the scan so that FillBuffer and GetTokenValue keep the value,
        // which the keyword lookup needs; finally restores them even on exceptions.
        // HyphenInIdentifiers is read from the saved flags.
        LexerOptions oldFlags = this.options;
        this.options = 0;
        string identifier;
        try {
          while (true) {
            this.SkipChar();
            if (this.valueBuilder != null)
              this.valueBuilder.Append(c);

            c = PeekChar();
            if (!(char.IsLetterOrDigit(c) || c == '_' || c == this.identifierChar1 || c == this.identifierChar2) && !(c == '-' && (oldFlags & LexerOptions.HyphenInIdentifiers) == LexerOptions.HyphenInIdentifiers))
              break;
          }
          identifier = GetTokenValue();
        }
        finally {
          this.options = oldFlags;
        }

        object keywordToken;
        // Keyword lookup always uses the culture's upper-cased text, so the keyword table keys
        // must be upper case; the returned text is folded only as the flags ask.
        if ((this.options & LexerOptions.UpperCaseIdentifiers) != 0) {
          identifier = identifier.ToUpper(this.culture);
          keywordToken = this.keywords[identifier];
        }
        else {
          keywordToken = this.keywords[identifier.ToUpper(this.culture)];
          if ((this.options & LexerOptions.LowerCaseIdentifiers) != 0)
            identifier = identifier.ToLower(this.culture);
        }

        TokenType tokenType = TokenType.Keyword;
        // Not a keyword: an Identifier with code 0. Keyword table values must be boxed ints for
        // the cast below.
        if (keywordToken == null) {
          keywordToken = 0;
          tokenType = TokenType.Identifier;
        }
        return new ValueToken(tokenType, identifier, (int)keywordToken, InitialPosition, this.position, LastLine, LastPosition, Line, Position);
      }

      // Longest match first: for example, with length 3 and text "<= 1", "<= " is tried, then
      // "<=", which matches, and 2 chars are consumed.
      string op = this.PeekString(this.customTokenLength);
      int length = op.Length;
      while (length > 0) {
        object symbolValue = (this.keywordResolver == null) ? this.symbols[op] : this.keywordResolver(op);
        if (symbolValue != null) {
          this.Skip(length);
          return new ValueToken(TokenType.Operator, op, (int)symbolValue, InitialPosition, this.position, LastLine, LastPosition, Line, Position);
        }
        length--;
        op = op.Substring(0, length);
      }
      // No operator matched: exactly one char is consumed and becomes the value of an Unknown
      // token.
      return new ValueToken(TokenType.Unknown, this.ReadChar() /*Consumes one character*/, 0, InitialPosition, this.position, LastLine, LastPosition, Line, Position);
    }

    /// <summary>
    /// CR LF counts as a single line break: a CR followed by LF is not a break itself, the LF that
    /// comes next is, so both characters are read and kept as they are.
    /// </summary>
    private bool NewLine(ref char newLine) {
      // LF and a CR with no LF after it count as breaks; the ref char is only read, never changed.
      if (newLine == '\n')
        return true;
      else {
        if (newLine == '\r') {
          // CR + LF
          return this.PeekChar() != '\n';
        }
        else
          return false;
      }
    }

    #endregion

    #region Lookahead

    /// <summary>
    /// Reads raw text from the current token's end until a terminator matches at the current
    /// position, where it is left unconsumed, or until input ends. Whitespace and comments get no
    /// handling, terminators are tried in order through Matches, and an empty list reads to the
    /// end.
    /// </summary>
    public TokenInfo ScanUntil(params string[] terminators) {
      if (this.text == null)
        return TokenInfo.NullToken;

      this.previous = this.current;
      // Any peeked token is dropped, because the scan restarts from current.
      this.peeked = null;

      int LastLine = this.current.Begin();
      int LastPosition = this.current.Extra();

      int Line = LastLine;
      int Position = LastPosition;

      if (this.reader == null)
        this.bufferIndex = this.position = this.current.LastIndex;

      int InitialPosition = this.position;
      this.valueStart = this.bufferIndex;
      this.valueTrim = 0;
      this.valueBuilder = null;

      char c = PeekChar();

      if (c == NullChar && IsEndOfStream()) {
        if (this.reader != null)
          this.reader.Close();

        return new ValueToken(TokenType.EndOfFile, "", 0, InitialPosition, InitialPosition, LastLine, LastPosition, Line, Position);
      }

      while (true) {
        bool searched = false;

        foreach (String element in terminators) {
          if( Matches(element) ) {
            searched = true;
            break;
          }
        }

        if (searched)
          break;
        
        c = this.ReadChar();
        if (NewLine(ref c)) {
          Position++;
          Line = this.position;
        }
        else {
          if (c == NullChar) {
            if (IsEndOfStream())
              break;
          }
        }
        if (this.valueBuilder != null)
          this.valueBuilder.Append(c);
      }

      // Sets current directly, unlike ScanToken, whose result NextToken stores; the token is typed
      // Operator with code 0.
      this.current = new ValueToken(TokenType.Operator, GetTokenValue(), 0, InitialPosition, this.position, LastLine, LastPosition, Line, Position);
      return this.current;    
    }

    #endregion
  }
}
