/*
 * Breaks text into tokens: whitespace, comments, quoted strings and identifiers, parameters,
 * numbers, words, symbols and stray characters. The text comes either as a string or from a
 * TextReader. Symbol-table entries whose value is one of the marker constants set the quote
 * characters, comment markers and parameter prefix, and the symbol and keyword tables supply token
 * codes. Advance and PeekToken call GetToken, which scans from the end of the token passed in, and
 * a peeked token is cached for the next Advance. In reader mode the text sits in a buffer that
 * ReadValue refills, so pos counts characters consumed overall while bufferPos indexes the buffer.
 */
using System;
using System.Collections;

namespace Devart.Common
{
	#region Tokenizer

	internal sealed class Tokenizer
	{
		/// <summary>
		/// Symbol-table values that the private constructor reads as configuration markers; the
		/// entry's key supplies the configured text instead of naming an ordinary symbol.
		/// </summary>
		private const int QuoteSymbol = 10001;
		private const int StringConnectorSymbol = 10002;
		private const int LeftBracketSymbol = 10003;
		private const int RightBracketSymbol = 10004;
		private const int CommentSymbol = 10005;
		private const int BlockCommentSymbol = 10006;
		private const int BlockCommentEndSymbol = 10007;
		private const int ParameterPrefixSymbol = 10008;
		private const int SingleLineSymbol = 10009;

		public const int MaxSymbolLength = 3;
		/// <summary>
		/// Size of each reader buffer. A buffer filled exactly to capacity is how the read helpers
		/// infer that more input may follow; a shorter fill means the reader is exhausted and no
		/// refill is tried.
		/// </summary>
		private const int BufferCapacity = 8192;
		/// <summary>
		/// Returned by the read helpers when no character is available; since the same value may
		/// occur in text, callers confirm the end with IsEOF.
		/// </summary>
		private const char EndChar = '\uFFFF';

		/// <summary>
		/// Holds the whole program in string mode, or the current buffer in reader mode, where only
		/// the first valueBufferSize characters are valid.
		/// </summary>
		private string value;
		/// <summary>
		/// Count of characters consumed since Reset, used for token positions; in string mode it
		/// equals bufferPos.
		/// </summary>
		private int pos;
		private System.IO.TextReader reader;
		private int valueBufferSize;
		private int bufferPos;
		/// <summary>
		/// Buffer index where the current token's text starts; whitespace, comment and quote
		/// handling move it forward to leave characters out of the value.
		/// </summary>
		private int prevValuePos;
		/// <summary>
		/// Characters to drop from the end of the token text, set to 1 to cut a closing quote.
		/// </summary>
		private int prevValueLen;
		/// <summary>
		/// Buffer index where a capture started, or -1 when no capture is active.
		/// </summary>
		private int prevValueEndPos;
		/// <summary>
		/// Collects token text once a refill has dropped its start from the buffer; null otherwise,
		/// and Value then reads straight from the buffer.
		/// </summary>
		private System.Text.StringBuilder prevValueSB;
		/// <summary>
		/// Collects captured text across refills; null while the capture still fits in the current
		/// buffer.
		/// </summary>
		private System.Text.StringBuilder prevBufferSB;
		private LexerFlags flags;
		private Hashtable symbolTable;
		private Hashtable reservedKwTable;
		private char parameterPrefix;
		private string altSingleLine;
		private Token cur_token;
		private Token prev_token;
		private Token peek_token;
		private IdentifierAppraiser identAppraiser;
		/// <summary>
		/// Set while a string is scanned under SkipStringValues, so ReadValue does not begin saving
		/// its text and the string token gets a null value.
		/// </summary>
		private bool multiLine = false;

		private char[] quotes = new char[] {'\''};
		private char doubleQuote = '"';
		private char leftQuote = '"';
		private char rightQuote = '"';
		private string[] comments = new string[] {"--"};
		private string blockComment = "/*";
		private string blockCommentEnd = "*/";
		/// <summary>
		/// Taken from the current culture when the tokenizer is created; it may be longer than one
		/// character.
		/// </summary>
		private string decimalSeparator = System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator;
		private char customVariablePrefix = '$';
		private char customIdentifierPrefix = '#';
		/// <summary>
		/// Longest symbol GetToken tries; shorter candidates are tried one character less at a
		/// time.
		/// </summary>
		private int doubleCharSymbolMaxLen = 3;
		private System.Globalization.CompareInfo cmpInfo = System.Globalization.CultureInfo.CurrentCulture.CompareInfo;
		private System.Globalization.CultureInfo cultureInfo = System.Globalization.CultureInfo.CurrentCulture;

		/// <summary>
		/// Each entry value is cast to int, so every symbol-table value must be a boxed int. Keys
		/// of marker entries must be strings, and for single-character settings only the first
		/// character is used.
		/// </summary>
		private Tokenizer(Hashtable address, Hashtable identifier, LexerFlags flags)
		{
			this.flags = flags;
			symbolTable = address;
			reservedKwTable = identifier;
			int commentCount = 0;
			prevValueEndPos = -1;
			foreach (System.Collections.DictionaryEntry entry in address)
			{
				switch ((int)entry.Value)
				{
					case QuoteSymbol:
						quotes = ((string)entry.Key).ToCharArray();
						break;
					case ParameterPrefixSymbol:
						parameterPrefix = ((string)entry.Key)[0];
						break;
					case StringConnectorSymbol:
						doubleQuote = ((string)entry.Key)[0];
						break;
					case LeftBracketSymbol:
						leftQuote = ((string)entry.Key)[0];
						break;
					case RightBracketSymbol:
						rightQuote = ((string)entry.Key)[0];
						break;
					case CommentSymbol:
						// The first comment entry replaces the default "--" list and each further
						// one grows the array by one, so with entries "--" and "#" both become
						// line-comment markers, in Hashtable enumeration order.
						if (++commentCount == 1)
							comments = new string[] { entry.Key.ToString() };
						else
						{
							string[] newstr = new string[commentCount];
							comments.CopyTo(newstr, 0);
							newstr[commentCount-1] = entry.Key.ToString();
							comments = newstr;
						}
						break;
					case BlockCommentSymbol:
						blockComment = (string)entry.Key;
						break;
					case BlockCommentEndSymbol:
						blockCommentEnd = (string)entry.Key;
						break;
					case SingleLineSymbol:
						altSingleLine = (string)entry.Key;
						break;
				}
			}
		}

		/// <summary>
		/// With an appraiser, symbol candidates in GetToken are resolved through it instead of the
		/// symbol table.
		/// </summary>
		public Tokenizer(System.IO.TextReader reader, IdentifierAppraiser appraiser, Hashtable address, Hashtable identifier, LexerFlags flags)
			: this(address, identifier, flags)
		{
			this.reader = reader;
			identAppraiser = appraiser;
			Reset();
		}

		public Tokenizer(string program, LexerFlags flags) : this(program, LexerTables.Symbols, LexerTables.Keywords, flags)
		{
		}

		public Tokenizer(string program, Hashtable address, Hashtable identifer, LexerFlags flags)
			: this(address, identifer, flags)
		{
			value = program;
			Reset();
		}

		public Tokenizer(System.IO.TextReader reader, LexerFlags flags) : this(reader, LexerTables.Symbols, LexerTables.Keywords, flags)
		{ 
		}

		public Tokenizer(System.IO.TextReader reader, Hashtable address, Hashtable identifier, LexerFlags flags) : this(address, identifier, flags)
		{
			this.reader = reader;
			Reset();
		}

		/// <summary>
		/// Also replaces the CompareInfo used by IsText and IsWord, so marker matching and case
		/// conversion follow the same culture.
		/// </summary>
		public System.Globalization.CultureInfo Culture
		{
			get
			{
				return this.cultureInfo;
			}
			set
			{
				this.cultureInfo = value;
				this.cmpInfo = this.cultureInfo.CompareInfo;
			}
		}

		/// <summary>
		/// Returns to the start of the input. In reader mode with no buffer yet, the first block is
		/// read. With a buffer already present, the buffer and its size are kept and only the
		/// positions are zeroed.
		/// </summary>
		public void Reset()
		{
			prev_token = cur_token = Token.Empty;
			peek_token = null;
			bufferPos = 0;
			pos = 0;
			prevValuePos = 0;
			prevValueSB = null;
			if (reader != null)
			{
				if (value == null)
				{
					valueBufferSize = 0;
					ReadValue();
					return;
				}
			}
			else
			{
				// In string mode the whole text acts as one buffer.
				valueBufferSize = value == null ? 0 : value.Length;
			}
		}

		public Token PreviousToken()
		{
			return prev_token;
		}

		/// <summary>
		/// A token scanned by PeekToken is handed out here instead of being scanned again.
		/// </summary>
		public Token Advance()
		{
			prev_token = cur_token;
			if (this.peek_token != null)
			{
				cur_token = peek_token;
				peek_token = null;
			}
			else
				cur_token = GetToken(cur_token);
			return cur_token;
		}

		/// <summary>
		/// Before the buffer is replaced, the part of the current token already scanned goes into
		/// prevValueSB, and the captured part into prevBufferSB. The unread tail then moves to the
		/// front of a new buffer, and the rest is filled from the reader. Example: size 8192,
		/// bufferPos 8190 gives 2 characters copied to index 0 and up to 8190 more read.
		/// </summary>
		private void ReadValue()
		{
			if (reader == null)
				return;
			if (prevValueSB == null) 
			{
				if (prevValuePos < bufferPos && (flags & LexerFlags.DoNotRemember) == 0 && !multiLine)
					prevValueSB = new System.Text.StringBuilder(value.Substring(prevValuePos, bufferPos - prevValuePos));
				else
					prevValuePos = 0;
			}
			if (prevValueEndPos >= 0)
			{
				if (prevBufferSB != null)
					prevBufferSB.Append(value, 0, bufferPos);
				else if (prevValueEndPos < bufferPos)
					prevBufferSB = new System.Text.StringBuilder(value.Substring(prevValueEndPos, bufferPos - prevValueEndPos));
				else
					prevValueEndPos = 0;
			}
			char[] buffer = new char[BufferCapacity];
			if (bufferPos < valueBufferSize)
			{
				if (bufferPos == 0)
					throw new ArgumentException("'CharBufferCapacity' to small.");
				valueBufferSize -= bufferPos;
				value.CopyTo(bufferPos, buffer, 0, valueBufferSize);
			}
			else
				valueBufferSize = 0;
			valueBufferSize += reader.ReadBlock(buffer, valueBufferSize, BufferCapacity - valueBufferSize);
			// The string is always BufferCapacity characters long, even after a short read.
			value = new string(buffer);
			bufferPos = 0;
		}

		/// <summary>
		/// Refills only when the buffer was full, since a short buffer already holds the end of
		/// input.
		/// </summary>
		private char Peek()
		{
			if (bufferPos < valueBufferSize)
				return this.value[bufferPos];
			if (valueBufferSize == BufferCapacity)
			{
				ReadValue();
				if (bufferPos < valueBufferSize)
					return this.value[bufferPos];
			}
			return EndChar;
		}

		private char Peek(int d)
		{
			int i = bufferPos + d;
			if (i < valueBufferSize)
				return this.value[i];

			if (valueBufferSize == BufferCapacity)
			{
				// After a refill the unread characters start at index 0, so the offset is rebased
				// on the new bufferPos.
				ReadValue();
				d += bufferPos;
				if (d < valueBufferSize)
					return this.value[d];
			}
			return EndChar;
		}

		/// <summary>
		/// Returns up to length characters, fewer near the end of input.
		/// </summary>
		private string PeekText(int length)
		{
			if (bufferPos + length <= valueBufferSize)
				return value.Substring(bufferPos, length);

			if (valueBufferSize == BufferCapacity)
				ReadValue();

			int maxLen = valueBufferSize - bufferPos;
			return length <= maxLen ? value.Substring(bufferPos, length) : value.Substring(bufferPos, maxLen);
		}

		private char GetChar()
		{
			if (bufferPos < valueBufferSize)
			{
				this.pos++;
				return this.value[bufferPos++];
			}
			if (valueBufferSize == BufferCapacity)
			{
				ReadValue();
				if (bufferPos < valueBufferSize)
				{
					this.pos++;
					return this.value[bufferPos++];
				}
			}
			return EndChar;
		}

		/// <summary>
		/// Like GetChar without returning the character.
		/// </summary>
		private void ConsumeChar()
		{
			if (bufferPos < valueBufferSize)
			{
				this.pos++;
				bufferPos++;
				return;
			}
			if (valueBufferSize == BufferCapacity)
			{
				ReadValue();
				this.pos++;
				bufferPos++;
			}
		}

		private bool IsEOF()
		{
			if (bufferPos < valueBufferSize)
				return false;
			if (valueBufferSize == BufferCapacity)
			{
				ReadValue();
				return bufferPos >= valueBufferSize;
			}
			return true;
		}

		/// <summary>
		/// On a match the text is consumed. The first character is compared exactly as a quick
		/// reject, then the whole run is compared with the culture's CompareInfo. Fewer remaining
		/// characters than the text length means no match.
		/// </summary>
		private bool IsText(string text)
		{
			int len = text.Length;
			if (valueBufferSize - bufferPos < len && valueBufferSize == BufferCapacity)
				ReadValue();
			if (valueBufferSize - bufferPos < len || this.value[bufferPos] != text[0])
				return false;

			if (cmpInfo.Compare(value, bufferPos, len, text, 0, len, System.Globalization.CompareOptions.None) == 0)
			{
				this.pos += len;
				bufferPos += len;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Same test as IsText but nothing is consumed, and null or empty text never matches.
		/// </summary>
		private bool IsWord(string text)
		{
			if (text == null || text.Length == 0)
				return false;

			int len = text.Length;
			if (valueBufferSize - bufferPos < len && valueBufferSize == BufferCapacity)
				ReadValue();
			if (valueBufferSize - bufferPos < len || this.value[bufferPos] != text[0])
				return false;

			return cmpInfo.Compare(value, bufferPos, len, text, 0, len, System.Globalization.CompareOptions.None) == 0;
		}

		/// <summary>
		/// Advances by dist, clamped to what remains, so stepping past the end stops there.
		/// </summary>
		private void Step(int dist)
		{
			if (valueBufferSize - bufferPos < dist && valueBufferSize == BufferCapacity)
				ReadValue();
			int d = Math.Min(valueBufferSize - bufferPos, dist);
			this.pos += d;
			bufferPos += d;
		}

		/// <summary>
		/// Returns the buffer slice from prevValuePos to bufferPos minus prevValueLen. Example: for
		/// 'abc' the start is 1, after the opening quote, bufferPos is 5 and prevValueLen is 1,
		/// giving "abc". Under DoNotRemember this is null unless text was saved in prevValueSB.
		/// </summary>
		private string Value()
		{
			if (prevValueSB == null)
				return (flags & LexerFlags.DoNotRemember) != 0 ? null : value.Substring(prevValuePos, bufferPos - prevValuePos - prevValueLen);
			return prevValueSB.ToString(0, prevValueSB.Length);
		}

		/// <summary>
		/// Starts the capture at the buffer index of the current token's end, found from how far
		/// pos has run past it. Example: pos 100, bufferPos 20 and TokenEndPos 95 give index 15. A
		/// peeked token is already scanned, so the capture starts at its beginning instead. If that
		/// lies before the buffer, prevBufferSB is seeded from the peeked token's string form.
		/// </summary>
		public void BeginCapture()
		{
			this.prevValueEndPos = this.bufferPos - (pos - CurrentToken.TokenEndPos);
			if (peek_token != null)
			{
				this.prevValueEndPos = this.bufferPos - (pos - peek_token.TokenBeginPos);
				if (prevValueEndPos < 0)
				{
					prevBufferSB = new System.Text.StringBuilder(peek_token.ToString(), 0, -prevValueEndPos, this.value.Length);
					prevValueEndPos = 0;
				}
			}
		}

		/// <summary>
		/// Only for a capture that crossed a refill: the collected text is dropped and the capture
		/// restarts at the front of the current buffer.
		/// </summary>
		public void ResetCapture()
		{
			if (prevBufferSB != null)
			{
				prevBufferSB = new System.Text.StringBuilder(this.value.Length);
				this.prevValueEndPos = 0;
			}
		}

		/// <summary>
		/// Returns the captured text minus its last length characters and ends the capture.
		/// Example: start 10, bufferPos 40 and length 5 give Substring(10, 25).
		/// </summary>
		public string EndCapture(int length)
		{
			string ret;
			if (prevBufferSB == null)
				ret = this.value.Substring(prevValueEndPos, bufferPos - prevValueEndPos - length);
			else
			{
				if (bufferPos != 0)
					prevBufferSB.Append(this.value.Substring(0, bufferPos));
				ret = prevBufferSB.ToString(0, prevBufferSB.Length - length);
				prevBufferSB = null;
			}
			this.prevValueEndPos = -1;
			return ret;
		}

		/// <summary>
		/// The length cut is pos minus the token's begin, so the text stops just before prevToken;
		/// a capture must be active.
		/// </summary>
		public string GetTextUpTo(Token prevToken)
		{
			return this.EndCapture(pos - prevToken.TokenBeginPos);
		}

		/// <summary>
		/// Main scanner. Whitespace and comments are skipped or returned first, then strings,
		/// quoted identifiers, parameters, numbers, words and symbols are tried in that order, and
		/// anything else becomes a one-character Incorrect token. In string mode scanning restarts
		/// at previous.TokenEndPos, while in reader mode it continues from the current position.
		/// </summary>
		private Token GetToken(Token previous)
		{
			if (value == null)
				return Token.EndOfText;
			// Rows count line breaks; a column value holds pos right after the last line break.
			// Both start from the previous token's end.
			int prevTokenEndCol1 = previous.TokenEndCol;
			int prevTokenEndRow1 = previous.TokenEndRow;
			int prevTokenBeginCol1 = prevTokenEndCol1;
			int prevTokenBeginRow1 = prevTokenEndRow1;
			bool flag = (this.flags & LexerFlags.SingleLine) != 0;
			if (reader == null)
				bufferPos = pos = previous.TokenEndPos;

			int beginTokenPos = pos;
			this.prevValuePos = bufferPos;
			this.prevValueLen = 0;
			this.prevValueSB = null;
			// True when a capture starts exactly here, so skipped whitespace moves the capture
			// start forward with the token start.
			bool captureAtStart = prevBufferSB == null && prevValueEndPos == bufferPos;

			char ch = Peek();
			bool flag2;
			// Repeats while something was skipped, so whitespace and comments in any order are
			// consumed before a real token.
			do
			{
				flag2 = false;
				if (ch == EndChar && IsEOF())
				{
					if (reader != null)
						reader.Close();
					// At end of input a zero-length End token is returned and the reader is
					// closed.
					return new TextToken(TokenType.End, "", 0, beginTokenPos, beginTokenPos, prevTokenBeginCol1, prevTokenBeginRow1, prevTokenEndCol1, prevTokenEndRow1);
				}
				// Every character up to and including the space, control characters too, counts as
				// whitespace.
				if (ch <= ' ')
				{
					bool flag3 = (this.flags & LexerFlags.SkipWhiteSpace) != 0;
					do
					{
						ConsumeChar();
						if (IsEOL(ref ch))
						{
							prevTokenEndRow1++;
							prevTokenEndCol1 = this.pos;
							// Under SingleLine, a line break followed by more whitespace ends the
							// token there, so line ends come out as separate whitespace tokens
							// even when whitespace is skipped.
							if (flag && Peek() <= ' ')
								return new TextToken(TokenType.WhiteSpace, Value(), 0, beginTokenPos, this.pos, prevTokenBeginCol1, prevTokenBeginRow1, prevTokenEndCol1, prevTokenEndRow1);
						}
						if (flag3)
						{
							this.prevValuePos = bufferPos;
							if (captureAtStart)
								this.prevValueEndPos = bufferPos;
						}
						else if (this.prevValueSB != null)
							this.prevValueSB.Append(ch);
						ch = Peek();
						if (ch == EndChar && IsEOF())
							break;
					}
					while (ch <= ' ');
					if (flag3)
					{
						this.prevValueSB = null;
					}
				}
				// Whitespace was consumed: return it unless skipping, in which case the token
				// start moves past it and the loop tests for comments.
				if (this.pos > beginTokenPos)
				{
					if ((this.flags & LexerFlags.SkipWhiteSpace) == 0)
						return new TextToken(TokenType.WhiteSpace, Value(), 0, beginTokenPos, this.pos, prevTokenBeginCol1, prevTokenBeginRow1, prevTokenEndCol1, prevTokenEndRow1);
					flag2 = true;
					beginTokenPos = this.pos;
				}
				// A line comment runs through the end of its line; IsText consumes the marker.
				for (int i = 0; i < comments.Length; i++)
				{
					string text = comments[i];
					if (IsText(text))
					{
						bool noComments = (this.flags & LexerFlags.SkipComments) != 0;
						flag2 = true;
						if (noComments)
							this.prevValuePos = bufferPos;
						else if (this.prevValueSB != null)
							this.prevValueSB.Append(text);
						ch = GetChar();
						while (true)
						{
							if (IsEOL(ref ch))
							{
								prevTokenEndRow1++;
								prevTokenEndCol1 = this.pos;
								if (noComments)
									this.prevValuePos = bufferPos;
								ch = Peek();
								break;
							}
							ch = GetChar();
							if (ch == EndChar && IsEOF())
								break;
							if (noComments)
								this.prevValuePos = bufferPos;
							else if (this.prevValueSB != null)
								this.prevValueSB.Append(ch);
						}
						// A skipped comment only leaves the for loop; flag2 makes the outer loop
						// scan again.
						if (noComments)
						{
							beginTokenPos = this.pos;
							this.prevValueSB = null;
							break;
						}
						return new TextToken(TokenType.Comment, Value(), 0, beginTokenPos, this.pos, prevTokenBeginCol1, prevTokenBeginRow1, prevTokenEndCol1, prevTokenEndRow1);
					}
				}

				// A matching alternative marker is stepped back over, so its text stays in the
				// input for the scanners below and is not taken as a block comment.
				if (altSingleLine != null && IsText(altSingleLine))
				{
					this.pos -= altSingleLine.Length;
					this.bufferPos -= altSingleLine.Length;
				}
				else if (IsText(blockComment))
				{
					// Runs to the end marker, or to the end of input if the comment is never
					// closed.
					bool noComments = (this.flags & LexerFlags.SkipComments) != 0;
					flag2 = true;
					if (noComments)
						this.prevValuePos = bufferPos;
					else if (this.prevValueSB != null)
						this.prevValueSB.Append(blockComment);
					while (true)
					{
						if (IsText(blockCommentEnd))
						{
							ch = Peek();
							if (noComments)
							{
								this.prevValuePos = bufferPos;
								break;
							}
							if (this.prevValueSB == null)
								break;
							this.prevValueSB.Append(blockCommentEnd);
							break;
						}
						ch = GetChar();
						if (IsEOL(ref ch))
						{
							prevTokenEndRow1++;
							prevTokenEndCol1 = this.pos;
						}
						else if (ch == EndChar && IsEOF())
							break;
						if (noComments)
							this.prevValuePos = bufferPos;
						else if (this.prevValueSB != null)
							this.prevValueSB.Append(ch);
					}
					if (noComments)
						beginTokenPos = this.pos;
					else
						return new TextToken(TokenType.Comment, Value(), 0, beginTokenPos, this.pos, prevTokenBeginCol1, prevTokenBeginRow1, prevTokenEndCol1, prevTokenEndRow1);
				}
				// The next token begins where the skipped text ended.
				prevTokenBeginRow1 = prevTokenEndRow1;
				prevTokenBeginCol1 = prevTokenEndCol1;
			}
			while (flag2);

			for (int j = 0; j < quotes.Length; j++)
			{
				char quote = quotes[j];
				if (ch == quote)
				{
					// Under SkipStringValues no text is kept for the string and its token value is
					// null.
					multiLine = (this.flags & LexerFlags.SkipStringValues) != 0;
					ConsumeChar();
					// Without KeepQuotes, the text start moves past the opening quote.
					if ((this.flags & LexerFlags.KeepQuotes) == 0)
						this.prevValuePos = bufferPos;
					bool isQ = false;
					char quoteEnd = '\0';
					// After an identifier q, the character following the quote is a delimiter, and
					// an opening bracket is matched by its closer. Quotes end the string only
					// after the closing delimiter is met before a quote. Example: q'[it's]' yields
					// [it's].
					if ((this.flags & LexerFlags.AllowInQString) != 0 && this.cur_token.Kind == TokenType.Identifier && cur_token.ToString().ToLower(System.Globalization.CultureInfo.InvariantCulture) == "q" ) 
					{
						isQ = true;
						quoteEnd = Peek();

						// A quote, space, tab or CR right after the opening quote turns the q form
						// off.
						if (quoteEnd == quote || quoteEnd == ' ' || quoteEnd == '\t' || quoteEnd == '\r')
						{
							isQ = false;
						}
						else if (quoteEnd == '(')
						{
							quoteEnd = ')';
						}
						else if (quoteEnd == '[')
						{
							quoteEnd = ']';
						}
						else if (quoteEnd == '{')
						{
							quoteEnd = '}';
						}
						else if (quoteEnd == '<')
						{
							quoteEnd = '>';
						}
					}
					while (true)
					{
						ch = GetChar();
						if (IsEOL(ref ch))
						{
							prevTokenEndRow1++;
							prevTokenEndCol1 = this.pos;
						}
						else if (ch == '\\' && ((this.flags & LexerFlags.AllowBackSlash_Escapes) != 0))
						{
							if (this.prevValueSB != null)
								this.prevValueSB.Append(ch);
							ch = GetChar();
						}
						else if (ch == quote)
						{
							// A doubled quote is kept as two characters here and collapsed to one
							// below.
							if ((this.flags & LexerFlags.QuotedIdentifier) != 0 && Peek() == quote)
							{
								if (this.prevValueSB != null)
									this.prevValueSB.Append(ch);
								ch = GetChar();
							}
							else
							{
								if ((this.flags & LexerFlags.KeepQuotes) != 0)
								{
									if (this.prevValueSB != null)
										this.prevValueSB.Append(ch);
								}
								else
								{
									// Trims the closing quote from Value.
									this.prevValueLen = 1;
								}
								if (!isQ)
								{
									break;
								}
								continue;
							}
						}
						else if (isQ && ch == quoteEnd && Peek() == quote)
						{
							isQ = false;
						}
						else if (ch == EndChar && IsEOF())
							break;

						if (this.prevValueSB != null)
							this.prevValueSB.Append(ch);
					}
				
					string prevValue = null;
					if (!this.multiLine)
					{
						prevValue = this.Value();
						if ((this.flags & LexerFlags.QuotedIdentifier) != 0)
						{
							// this is not the most correct way to implement unescaping
							prevValue = prevValue.Replace(new string(quote, 2), quote.ToString());
						}
					}
					else
						this.multiLine = false;
					return new TextToken(TokenType.String, prevValue, 0, beginTokenPos, this.pos, prevTokenBeginCol1, prevTokenBeginRow1, prevTokenEndCol1, prevTokenEndRow1);
				}
			}

			// doubleQuote closes itself, and leftQuote is closed by rightQuote, so with '[' and
			// ']' configured, [a b] yields the name a b.
			if (ch == doubleQuote || ch == leftQuote)
			{
				char quote2 = (ch == doubleQuote) ? doubleQuote : rightQuote;
				ConsumeChar();
				bool keepQuotes = (this.flags & LexerFlags.KeepIdentifierQuotes) != 0;
				if (!keepQuotes)
					this.prevValuePos = bufferPos;
				bool isEscaped = false;
				while (true)
				{
					ch = GetChar();
					if (ch == quote2)
					{
						// A doubled closing quote is part of the name and is collapsed to one
						// below, only if such a pair was seen.
						if ((this.flags & LexerFlags.EscapeStringConnector) != 0 && Peek() == quote2)
						{
							isEscaped = true;
							if (this.prevValueSB != null)
								this.prevValueSB.Append(ch);
							ch = GetChar();
						}
						else 
						{
							if (keepQuotes)
							{
								if (this.prevValueSB == null)
									break;
								this.prevValueSB.Append(ch);
								break;
							}
							this.prevValueLen = 1;
							break;
						}
					}

					if (IsEOL(ref ch))
					{
						prevTokenEndRow1++;
						prevTokenEndCol1 = this.pos;
					}
					else if (ch == EndChar && IsEOF())
						break;
	
					if (this.prevValueSB != null)
						this.prevValueSB.Append(ch);
				}

				string prevValue = this.Value();
				if ((this.flags & LexerFlags.EscapeStringConnector) != 0 && isEscaped)
						prevValue = prevValue.Replace(new string(quote2, 2), quote2.ToString());

				return new TextToken(TokenType.Identifier, prevValue, 0, beginTokenPos, this.pos, prevTokenBeginCol1, prevTokenBeginRow1, prevTokenEndCol1, prevTokenEndRow1);
			}
			// Without a ParameterPrefixSymbol entry the prefix is '\0', which the whitespace loop
			// consumes first. The name excludes the prefix unless KeepIdentifierQuotes is set.
			if (ch == parameterPrefix)
			{
				ConsumeChar();
				if ((this.flags & LexerFlags.KeepIdentifierQuotes) == 0)
					this.prevValuePos = bufferPos;
				ch = Peek();
				if (char.IsLetterOrDigit(ch) || ch == '_' || ch == customVariablePrefix || ch == customIdentifierPrefix)
				{
					do
					{
						ConsumeChar();
						if (this.prevValueSB != null)
							this.prevValueSB.Append(ch);
						ch = Peek();
					}
					while (char.IsLetterOrDigit(ch) || ch == '_' || ch == customVariablePrefix || ch == customIdentifierPrefix);
				}
				string prevValue = this.Value();
				if ((this.flags & LexerFlags.ForceUpperCase) != 0) 
					prevValue = prevValue.ToUpper(this.cultureInfo);
				else if ((this.flags & LexerFlags.ForceLowerCase) != 0)
					prevValue = prevValue.ToLower(this.cultureInfo);
				return new TextToken(TokenType.Identifier, prevValue, 0, beginTokenPos, this.pos, prevTokenBeginCol1, prevTokenBeginRow1, prevTokenEndCol1, prevTokenEndRow1);
			}
			// Digits, then the decimal separator only when a digit follows it, so "1." leaves the
			// separator for symbol scanning.
			if (ch >= '0' && ch <= '9')
			{
				do
				{
					ConsumeChar();
					if (this.prevValueSB != null)
						this.prevValueSB.Append(ch);
					ch = Peek();
				}
				while (ch >= '0' && ch <= '9');
				if (IsWord(decimalSeparator))
				{
					int lenghSeparator = decimalSeparator.Length;
					char ch2 = Peek(lenghSeparator);
					if (ch2 >= '0' && ch2 <= '9')
					{
						if (this.prevValueSB != null)
							this.prevValueSB.Append(decimalSeparator);
						Step(lenghSeparator);
						ch = ch2;
						do
						{
							ConsumeChar();
							if (this.prevValueSB != null)
								this.prevValueSB.Append(ch);
							ch = Peek();
						}
						while (ch >= '0' && ch <= '9');
					}
				}
				// Letters right after a number make the run an InvalidNumber, or an Identifier in
				// MashupMode. The run continues through letters, digits, '-' and '+', so 12abc and
				// 1e-5 are both single tokens.
				if (char.IsLetter(ch))
				{
					while (true)
					{
						ConsumeChar();
						if (this.prevValueSB != null)
							this.prevValueSB.Append(ch);
						ch = Peek();
						if ((ch < '0' || ch > '9') && (ch != '-') && (ch != '+') && !char.IsLetter(ch))
						{
							break;
						}
					}
					TokenType prevType = TokenType.InvalidNumber;
					if ((this.flags & LexerFlags.MashupMode) == LexerFlags.MashupMode)
						prevType = TokenType.Identifier;
					return new TextToken(prevType, this.Value(), 0, beginTokenPos, this.pos, prevTokenBeginCol1, prevTokenBeginRow1, prevTokenEndCol1, prevTokenEndRow1);
				}
				// Parsed as decimal with invariant rules and the configured separator; if parsing
				// throws, for example on overflow, the token keeps the string.
				object obj = this.Value();
				try
				{
					if (obj != null)
					{
						if (this.DecimalSeparator == System.Globalization.NumberFormatInfo.InvariantInfo.NumberDecimalSeparator)
							obj = Convert.ToDecimal((string)obj, System.Globalization.NumberFormatInfo.InvariantInfo);
						else
						{
							System.Globalization.NumberFormatInfo format = (System.Globalization.NumberFormatInfo)System.Globalization.NumberFormatInfo.InvariantInfo.Clone();
							format.NumberDecimalSeparator = this.DecimalSeparator;
							obj = Convert.ToDecimal((string)obj, format);
						}
					}
				}
				catch
				{
				}
				return new TextToken(TokenType.Number, obj, 0, beginTokenPos, this.pos, prevTokenBeginCol1, prevTokenBeginRow1, prevTokenEndCol1, prevTokenEndRow1);
			}
			if (char.IsLetter(ch) || ch == '_' || ch == customVariablePrefix || ch == customIdentifierPrefix)
			{
				// With flags cleared, ReadValue and Value keep the word text even under
				// DoNotRemember, since it is needed for the keyword lookup; finally restores the
				// flags.
				LexerFlags prevFlags = flags;
				flags = (LexerFlags)0;
				string prevValue;
				try
				{
				do
				{
					ConsumeChar();
					if (this.prevValueSB != null)
						this.prevValueSB.Append(ch);
					ch = Peek();
				}
				while (char.IsLetterOrDigit(ch) || ch == '_' || ch == customVariablePrefix || ch == customIdentifierPrefix || (ch == '-' && (prevFlags & LexerFlags.AllowMinus)==LexerFlags.AllowMinus));
					prevValue = this.Value();
				}
				finally {flags = prevFlags;}

				object obj2;
				// Keywords are looked up by upper-case form and their table values cast to int,
				// while unknown words become Identifier with code 0. Only ForceUpperCase returns
				// the upper-cased text.
				if ((this.flags & LexerFlags.ForceUpperCase) != 0) 
				{
					prevValue = prevValue.ToUpper(this.cultureInfo);
					obj2 = reservedKwTable[prevValue];
				}
				else 
				{
					obj2 = reservedKwTable[prevValue.ToUpper(this.cultureInfo)];
					if ((this.flags & LexerFlags.ForceLowerCase) != 0)
						prevValue = prevValue.ToLower(this.cultureInfo);
				}
				TokenType prevType = TokenType.KeyWord;
				if (obj2 == null)
				{
					obj2 = 0;
					prevType = TokenType.Identifier;
				}
				return new TextToken(prevType, prevValue, (int) obj2, beginTokenPos, this.pos, prevTokenBeginCol1, prevTokenBeginRow1, prevTokenEndCol1, prevTokenEndRow1);
			}
			// Longest match first: with '<=' in the table and input '<=5', '<=5' is tried, then
			// '<=' matches and is consumed.
			string prevValue2 = this.PeekText(doubleCharSymbolMaxLen);
			int prevValueLength = prevValue2.Length;
			while (prevValueLength > 0)
			{
				object obj3 = identAppraiser == null ? symbolTable[prevValue2] : identAppraiser(prevValue2);
				if (obj3 != null)
				{
					this.Step(prevValueLength);
					return new TextToken(TokenType.Symbol, prevValue2, (int) obj3, beginTokenPos, this.pos, prevTokenBeginCol1, prevTokenBeginRow1, prevTokenEndCol1, prevTokenEndRow1);
				}
				prevValueLength--;
				prevValue2 = prevValue2.Substring(0, prevValueLength);
			}
			return new TextToken(TokenType.Incorrect, (object)this.GetChar(), 0, beginTokenPos, this.pos, prevTokenBeginCol1, prevTokenBeginRow1, prevTokenEndCol1, prevTokenEndRow1);
		}

		/// <summary>
		/// CR, LF and CRLF each count as one line break; for CRLF the LF is consumed and ch becomes
		/// the next character, which stays unread.
		/// </summary>
		private bool IsEOL(ref char ch)
		{
			if (ch == '\n')
				return true;
			if (ch == '\r')
			{
				if (Peek() == '\n')
				{
					Step(1);
					ch = Peek();
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Reads raw text from the end of the current token until any stop word starts at the
		/// current position or input ends. The stop word is not consumed. The result becomes the
		/// current token as a Symbol with code 0, and a peeked token is discarded. Example:
		/// ReadUntil("END") on "a b END" returns "a b ".
		/// </summary>
		public Token ReadUntil(params string[] stopWords)
		{
			if (value == null)
				return Token.EndOfText;
			this.prev_token = this.cur_token;
			this.peek_token = null;
			int prevTokenEndCol1 = this.cur_token.TokenEndCol;
			int prevTokenEndRow1 = this.cur_token.TokenEndRow;
			int prevTokenBeginCol1 = prevTokenEndCol1;
			int prevTokenBeginRow1 = prevTokenEndRow1;
			if (reader == null)
			{
				int cur_token_end_pos = cur_token.TokenEndPos;
				bufferPos = pos = cur_token_end_pos;
			}
			int start_token = pos;
			this.prevValuePos = bufferPos;
			this.prevValueLen = 0;
			this.prevValueSB = null;

			char ch = Peek();
			if (ch == EndChar && IsEOF())
			{
				if (reader != null)
					reader.Close();
				return new TextToken(TokenType.End, "", 0, start_token, start_token, prevTokenBeginCol1, prevTokenBeginRow1, prevTokenEndCol1, prevTokenEndRow1);
			}
			while (true)
			{
				bool isStop = false;
				foreach (string stopWord in stopWords) 
				{
					if (IsWord(stopWord))
					{
						isStop = true;
						break;
					}
				}
				if (isStop) break;

				ch = GetChar();
				if (IsEOL(ref ch))
				{
					prevTokenEndRow1++;
					prevTokenEndCol1 = this.pos;
				}
				else if (ch == EndChar && IsEOF())
					break;

				if (this.prevValueSB != null)
					this.prevValueSB.Append(ch);
			}

			this.cur_token = new TextToken(TokenType.Symbol, this.Value(), 0, start_token, this.pos, prevTokenBeginCol1, prevTokenBeginRow1, prevTokenEndCol1, prevTokenEndRow1);
			return this.cur_token;
		}

		/// <summary>
		/// Scans the token after the current one once; repeated calls return the cached token until
		/// Advance takes it.
		/// </summary>
		public Token PeekToken()
		{
			if (peek_token == null)
				peek_token = GetToken(cur_token);
			return peek_token;
		}

		public Token CurrentToken
		{
			get
			{
				return cur_token;
			}
		}

		public bool HasNoText
		{
			get
			{
				return value == null;
			}
		}

		public string Text
		{
			get
			{
				// Empty in reader mode, where value holds only a buffer.
				return reader != null ? "" : value;
			}
			set
			{
				// Switches to string mode and restarts from the beginning.
				this.value = value;
				reader = null;
				Reset();
			}
		}

		public System.IO.TextReader Reader
		{
			get
			{
				return reader;
			}
			set
			{
				// Clearing value makes Reset read the first buffer from the new reader.
				reader = value;
				this.value = null;
				Reset();
			}
		}

		public string QuoteChars
		{
			get
			{
				return new string(this.quotes);
			}
			set
			{
				// Each character is a separate string delimiter.
				quotes = value.ToCharArray();
			}
		}

		public int SymbolMaxLength
		{
			get
			{
				return this.doubleCharSymbolMaxLen;
			}
			set
			{
				this.doubleCharSymbolMaxLen = value;
			}
		}

		public Hashtable KeywordTable
		{
			get
			{
				return this.reservedKwTable;
			}
		}

		public Hashtable SymbolTable
		{
			get
			{
				return this.symbolTable;
			}
		}

		public IdentifierAppraiser KeywordResolver
		{
			get
			{
				return this.identAppraiser;
			}
			// Used in GetToken in place of the symbol-table lookup for symbol candidates; words
			// are still resolved through the keyword table.
			set
			{
				this.identAppraiser = value;
			}
		}

		public char[] IdentifierChars
		{
			get
			{
				if (customVariablePrefix == '\0' && customIdentifierPrefix == '\0')
				{
					return new char[0];
				}
				if (customIdentifierPrefix == '\0')
				{
					return new char[] {customVariablePrefix};
				}
				return new char[] {customVariablePrefix, customIdentifierPrefix};
			}
			// A '\0' entry means the slot is unused. One character sets only the variable prefix,
			// and more than two throw.
			set
			{
				if (value == null) throw new ArgumentNullException("value");
				switch (value.Length)
				{
					case 0:
						customVariablePrefix = '\0';
						customIdentifierPrefix = '\0';
						break;
					case 1:
						customVariablePrefix = value[0];
						customIdentifierPrefix = '\0';
						break;
					case 2:
						customVariablePrefix = value[0];
						customIdentifierPrefix = value[1];
						break;
					default:
						throw new ArgumentException("Lexer does not support more than two custom identifier chars.", "value");
				}
			}
		}

		public string QuoteChar
		{
			get
			{
				return doubleQuote.ToString();
			}
			set
			{
				// Null or empty stores Char.MaxValue, the same value as EndChar.
				if((value==null) || (value==string.Empty)) 
					doubleQuote = Char.MaxValue;
				else
					doubleQuote = value[0];
			}
		}

		public string AltQuoteChar
		{
			get
			{
				return leftQuote.ToString();
			}
			set
			{
				if((value==null) || (value==string.Empty)) 
					leftQuote = Char.MaxValue;
				else
					leftQuote = value[0];
			}
		}

		public string ClosingQuoteChar
		{
			get
			{
				return rightQuote.ToString();
			}
			set
			{
				if((value==null) || (value==string.Empty)) 
					rightQuote = Char.MaxValue;
				else
					rightQuote = value[0];
			}
		}

		public string[] LineComments
		{
			get
			{
				return comments;
			}
			set
			{
				comments = value;
			}
		}

		public string BlockCommentStart
		{
			get
			{
				return blockComment;
			}
			set
			{
				blockComment = value;
			}
		}

		public string BlockCommentEnd
		{
			get
			{
				return blockCommentEnd;
			}
			set
			{
				blockCommentEnd = value;
			}
		}

		public string DecimalSeparator
		{
			get
			{
				return this.decimalSeparator;
			}
			set
			{
				// Also used when converting number text to decimal, by swapping it into a copy of
				// the invariant format.
				this.decimalSeparator = value;
			}
		}
	}
	#endregion
}
