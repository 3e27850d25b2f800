/*
 * Turns SQL text held in TextLines into tokens and hands them to an ANTLR-style parser as a token
 * stream. ResetTables binds each starting character and each lexer state to a scan method. A scan
 * method advances tokenEnd along currentLine and returns a token type; when a string, quoted name
 * or terminated block runs past the line end, it leaves a state that FetchToken uses to join the
 * pieces into one SqlToken. LT, Consume, Index and Release read tokens lazily into tokenBuffer,
 * with tokenIndex marking the current one, and replay mode reads only what the buffer already
 * holds. lineOffset follows the absolute offset of the current line so each token gets absolute
 * start and stop offsets, while lockedStart and lockedEnd bound the lines that are scanned. Reset,
 * Reset2 and SetReplayMode(false) go through ClearState, which empties the buffer and the scan
 * flags.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

using Antlr.Runtime;

namespace Devart.Data.Internal.Parser {
	internal abstract class AbstractSqlLexer : LexerBase, ITokenStream, IIntStream, ICloneable
	{
		/// <summary>
		/// The values are distinct bits so they combine in one mask. ClassifyChar returns exactly
		/// one of the character-class bits, while ScanNumber keeps a state holding the classes it
		/// will accept next plus one of the three StateFlag bits for its stage; ExponentFlag is
		/// only ever a state bit.
		/// </summary>
		protected const int DecimalDigitFlag = 1;
		protected const int DotFlag = 2;
		protected const int ExponentFlag = 4;
		protected const int SignFlag = 8;
		protected const int OtherFlag = 16;
		protected const int FloatStateFlag = 256;
		protected const int IdentifierStateFlag = 512;
		protected const int OperatorStateFlag = 1024;
		protected const int HexLetterFlag = 2048;
		protected const int BinaryDigitFlag = 4096;
		protected const int QuoteFlag = 8192;
		protected const char PathSeparatorChar = '/';

		/// <summary>
		/// Shared by every lexer instance; every signifier string, character flag lookup and
		/// conversion between canonical and dialect token types goes through it.
		/// </summary>
		protected static CharTable CharTable;

		/// <summary>
		/// Absolute offset in the full text of the start of currentLine, counting earlier lines and
		/// their separators. Reset sets it, AdvanceToNextLine and OnLineSkipped advance it, and
		/// CreateToken reads it through AbsoluteTokenEnd and AbsoluteCursor.
		/// </summary>
		private int lineOffset;
		/// <summary>
		/// Once the stream has started this is tokenBuffer[tokenIndex]; it is null after ClearState
		/// until the first token is fetched.
		/// </summary>
		protected IToken currentToken;
		protected int tokenIndex;

		private ParseCallback identifierHandler;
		private ParseCallback numberHandler;
		private ParseCallback whitespaceHandler;
		private ParseCallback commentHandler;
		private ParseCallback lineCommentHandler;
		private ParseCallback prefixedNameHandler;
		private ParseCallback terminatorHandler;
		private ParseCallback stringHandler;
		protected ParseCallback quotedStringRule;
		private ParseCallback doubleQuoteHandler;
		private ParseCallback escapedNameHandler;
		protected ParseCallback escapedStringRule;
		private ParseCallback bracketHandler;
		private ParseCallback endOfLineHandler;
		private ParseCallback parameterHandler;

		private IToken lastToken;
		/// <summary>
		/// When set, one token of CharTable.GetEndTokenType() is produced at the end of input (by
		/// LT or ReadTokenType) and the flag is cleared; IsContinuationState also uses it to end an
		/// unclosed construct at the line end.
		/// </summary>
		private bool pendingEof;
		/// <summary>
		/// ScanDelimitedPattern and ScanIdentifier index into this, so it needs at least one
		/// character before identifiers are scanned.
		/// </summary>
		private string pattern;
		private bool ignoreCase;
		protected bool escaped;
		protected char quoteChar;
		protected bool allowLiteralPrefix;
		private bool skipTrivia;
		private bool exhausted;
		private bool collectTokens;
		/// <summary>
		/// When true, LT serves tokens only from tokenBuffer and never calls FetchToken.
		/// </summary>
		private bool replayMode;

		/// <summary>
		/// Every token fetched since the last ClearState, in order, so a token's position here is
		/// the tokenIndex at which it is current.
		/// </summary>
		protected List<IToken> tokenBuffer = new List<IToken>();
		/// <summary>
		/// Set by Index and restored by the parameterless Reset; -1 until Index is called.
		/// </summary>
		protected int markedIndex = -1;
		private List<SqlToken> pendingTokens = new List<SqlToken>();
		/// <summary>
		/// -1 means unbounded. Reset never starts before lockedStart, AdvanceToNextLine reports
		/// false past lockedEnd, and CurrentPosition clamps to lockedEnd.
		/// </summary>
		private int lockedStart = -1;
		private int lockedEnd = -1;

		protected AbstractSqlLexer() {
		}

		public abstract int MatchKind(int kind, List<int> kinds);

		/// <summary>
		/// Dialect masks that ClassifyToken tests against CharTable.GetFlags of a token type.
		/// </summary>
		protected abstract int GetNumberMask();
		protected abstract int GetDigitMask();
		protected abstract int GetLetterMask();
		protected abstract int GetSpecialMask();
		protected abstract int GetExcludeMask();

		/// <summary>
		/// The order of the tests settles overlapping classes: '0' and '1' return BinaryDigitFlag
		/// rather than DecimalDigitFlag, and '2' to '9' return DecimalDigitFlag, so a test for any
		/// digit must use DecimalDigitFlag | BinaryDigitFlag. For example '1' gives 4096, '7' gives
		/// 1, 'e' gives 2048 and 'g' gives 16.
		/// </summary>
		protected static int ClassifyChar(char ch) {
			if (IsBinaryDigit(ch)) return BinaryDigitFlag;
			if (IsDecimalDigit(ch)) return DecimalDigitFlag;
			if (IsHexDigit(ch)) return HexLetterFlag;
			if (ch == '.') return DotFlag;
			if (ch == '+' || ch == '-') return SignFlag;
			if (ch == '\'') return QuoteFlag;
			return OtherFlag;
		}

		private static bool IsDecimalDigit(char ch) {
			return ch >= '0' && ch <= '9';
		}

		private static bool IsHexDigit(char ch) {
			if (IsDecimalDigit(ch)) return true;
			if (ch >= 'A' && ch <= 'F') return true;
			return ch >= 'a' && ch <= 'f';
		}

		private static bool IsBinaryDigit(char ch) {
			return ch == '0' || ch == '1';
		}

		public bool IgnoreCase {
			get { return ignoreCase; }
		}

		public void SetIgnoreCase(bool value) {
			ignoreCase = value;
		}

		public string Text {
			get { return currentLine; }
		}

		public int TokenStartIndex {
			get { return lineIndex; }
		}

		public string Pattern {
			get { return pattern; }
		}

		public void SetPattern(string value) {
			pattern = value;
		}

		/// <summary>
		/// TokenIndex is read as the token's kind here (LA returns it and Consume compares it with
		/// the end token type), so a negative value on the current token means the end-of-input
		/// token has been reached; before any token exists, the base end-of-input check decides.
		/// </summary>
		public bool IsExhausted {
			get {
				if (exhausted) return true;
				if (currentToken == null) return IsEndOfInput();
				return currentToken.TokenIndex < 0;
			}
		}

		public TextPosition CurrentPosition {
			get {
				TextPosition position = TextPosition.Empty;
				TextLines lines = GetSourceLines();
				if (lines != null && lines.Count > 0) {
					position.Line = lines.Count - 1;
					if (lockedEnd >= 0 && lockedEnd < position.Line) position.Line = lockedEnd;
					position.Column = lines.GetLine(position.Line).Length;
				}
				return position;
			}
		}

		public bool SkipTrivia {
			get { return skipTrivia; }
		}

		public void SetSkipTrivia(bool value) {
			skipTrivia = value;
		}

		public List<SqlToken> PendingTokens {
			get { return pendingTokens; }
		}

		public IToken LastToken {
			get { return lastToken; }
		}

		public List<IToken> TokenList {
			get { return tokenBuffer; }
		}

		/// <summary>
		/// Null while the first token is current.
		/// </summary>
		public IToken PreviousToken {
			get {
				int index = tokenIndex - 1;
				if (index < 0) return null;
				return tokenBuffer[index];
			}
		}

		public bool CollectTokens {
			get { return collectTokens; }
		}

		public void SetCollectTokens(bool value) {
			collectTokens = value;
			if (!collectTokens) pendingTokens.Clear();
		}

		public bool PendingEof {
			get { return pendingEof; }
		}

		public void SetPendingEof(bool value) {
			pendingEof = value;
		}

		public int TokenEnd {
			get { return tokenStart; }
		}

		/// <summary>
		/// With lineOffset 40, tokenStart 3 and tokenEnd 9, AbsoluteTokenEnd is 43 and
		/// AbsoluteCursor is 49, the absolute start and scan position of the last token on this
		/// line.
		/// </summary>
		public int AbsoluteTokenEnd {
			get { return lineOffset + tokenStart; }
		}

		public int AbsoluteCursor {
			get { return lineOffset + tokenEnd; }
		}

		public string NewLineText {
			get {
				TextLines lines = GetSourceLines();
				if (lines != null) return lines.GetLineSeparator();
				return Environment.NewLine;
			}
		}

		/// <summary>
		/// Creates an empty TextLines on first use, so reading or setting the text works before any
		/// source is assigned.
		/// </summary>
		public string FullText {
			get {
				if (GetSourceLines() == null) SetSourceLines(new TextLines());
				return GetSourceLines().GetText();
			}
		}

		public void SetFullText(string text) {
			if (GetSourceLines() == null) SetSourceLines(new TextLines());
			GetSourceLines().SetText(text);
		}

		public bool HasContent {
			get {
				if (GetSourceLines() != null) return !GetSourceLines().IsEmpty();
				return false;
			}
		}

		public int TokenIndexBefore(int offset) {
			return tokenIndex - offset;
		}

		/// <summary>
		/// Returns the range of the current token, or of the one before it when previous is true;
		/// null when that token is missing or isn't a SqlToken.
		/// </summary>
		public TokenSpan GetToken(bool previous) {
			SqlToken token = (previous ? PreviousToken : currentToken) as SqlToken;
			if (token == null) return null;
			return token.GetTokenRange();
		}

		/// <summary>
		/// The as cast leaves the source lines null when source isn't a TextLines.
		/// </summary>
		public void SetSource(ICollection source) {
			SetSourceLines(source as TextLines);
		}

		public void MarkExhausted() {
			exhausted = true;
		}

		/// <summary>
		/// Checks, ignoring case, whether the text just before position.Column ends with a
		/// candidate string. LastIndexOf searches backward from column - 1 over keyword.Length
		/// characters, so it only succeeds when the candidate fills exactly the columns column -
		/// keyword.Length to column - 1. The first attempt uses keyword, or the path separator when
		/// keyword is null and the column is 1; the next two attempts replace it with signifiers 22
		/// and 17. For line "abc go", column 6 and keyword "GO", the match is found at 4 and the
		/// result is true.
		/// </summary>
		internal bool EndsWithKeyword(string keyword, TextPosition position) {
			int column = position.Column;
			if (column == 0) return false;
			string line = GetSourceLines().GetLine(position.Line);
			for (int attempt = 0; attempt < 3; attempt++) {
				switch (attempt) {
					case 0:
						if (keyword == null && column == 1) keyword = PathSeparatorChar.ToString();
						break;
					case 1:
						keyword = CharTable.GetSignifier(22);
						break;
					case 2:
						keyword = CharTable.GetSignifier(17);
						break;
				}
				if (keyword != null && column >= keyword.Length && column <= line.Length &&
					line.LastIndexOf(keyword, column - 1, keyword.Length, StringComparison.OrdinalIgnoreCase) > -1) {
					return true;
				}
			}
			return false;
		}

		public virtual string GetCommentPrefix() {
			return CharTable.GetSignifier(8);
		}

		/// <summary>
		/// Copies text from start up to, but not including, end.Column on end.Line, joining lines
		/// with NewLineText. It returns empty when there are no lines or end is not after start,
		/// and lines beyond the last stored line are dropped. For lines "ab" and "cd", start (0,1)
		/// and end (1,1) give "b", a separator and "c".
		/// </summary>
		public string GetTextBetween(TextPosition start, TextPosition end) {
			if (GetSourceLines() == null || end.Line < start.Line || (end.Line == start.Line && end.Column <= start.Column)) {
				return string.Empty;
			}
			StringBuilder builder = new StringBuilder(128);
			for (int line = start.Line; line <= end.Line && line < GetSourceLines().Count; line++) {
				string text = GetSourceLines().GetLine(line);
				int length = line == end.Line ? end.Column - start.Column : text.Length - start.Column;
				builder.Append(text.Substring(start.Column, length));
				if (line != end.Line) builder.Append(NewLineText);
				// start.Column only applies to the first line; later lines are copied from column
				// 0.
				start.Column = 0;
			}
			return builder.ToString();
		}

		/// <summary>
		/// Steps back one token through Release; does nothing while the first token is current.
		/// </summary>
		public void RewindToLastToken() {
			if (tokenIndex > 0) Release(tokenIndex - 1);
		}

		/// <summary>
		/// Both ends are inclusive; returns null when the range falls outside the buffer, and skips
		/// entries that aren't SqlToken.
		/// </summary>
		public List<SqlToken> GetTokensInRange(int from, int to) {
			List<SqlToken> result = null;
			if (from >= 0 && to < tokenBuffer.Count) {
				result = new List<SqlToken>(to - from);
				for (int i = from; i <= to; i++) {
					SqlToken token = tokenBuffer[i] as SqlToken;
					if (token != null) result.Add(token);
				}
			}
			return result;
		}

		/// <summary>
		/// Builds the scan callbacks and binds them through RegisterHandler, whose first argument
		/// is a lexer state. State-0 entries choose a scanner from the first character of a token.
		/// The others match the states that scanners set when a construct runs on past a line end:
		/// 2 and 3 by ScanQuotedString, 10 and 11 by ScanEscapedString, 1 by ScanUntilTerminator
		/// and 8 by ScanLineComment.
		/// </summary>
		protected override void ResetTables() {
			base.ResetTables();
			char[] blanks = new char[] { ' ', '\t' };
			identifierHandler = new ParseCallback(ScanIdentifierOrKeyword);
			numberHandler = new ParseCallback(ScanNumericLiteral);
			whitespaceHandler = new ParseCallback(ScanWhitespace);
			commentHandler = new ParseCallback(ScanCommentOrNumber);
			lineCommentHandler = new ParseCallback(ScanLineComment);
			prefixedNameHandler = new ParseCallback(ScanPrefixedName);
			terminatorHandler = new ParseCallback(ScanUntilTerminator);
			doubleQuoteHandler = new ParseCallback(ScanString);
			stringHandler = new ParseCallback(ScanString);
			quotedStringRule = new ParseCallback(ScanQuotedString);
			escapedNameHandler = new ParseCallback(ScanEscapedName);
			escapedStringRule = new ParseCallback(ScanEscapedString);
			bracketHandler = new ParseCallback(ScanBracketOrQuote);
			endOfLineHandler = new ParseCallback(ScanToEndOfLine);
			parameterHandler = new ParseCallback(ScanParameterMarker);

			RegisterHandler(0, CharTable.GetSignifier(15).ToCharArray(), numberHandler);
			RegisterHandler(0, blanks, whitespaceHandler);
			RegisterHandler(0, CharTable.GetSignifier(8)[0], commentHandler);
			// Signifier 9 is optional for a dialect; only its first character is bound, and only
			// when it exists.
			if (CharTable.GetSignifier(9) != null) RegisterHandler(0, CharTable.GetSignifier(9)[0], commentHandler);
			RegisterHandler(1, lineCommentHandler);
			RegisterHandler(0, CharTable.GetSignifier(1)[0], prefixedNameHandler);
			RegisterHandler(1, terminatorHandler);
			RegisterHandler(0, CharTable.GetSignifier(24).ToCharArray(), escapedNameHandler);
			RegisterHandler(10, escapedStringRule);
			RegisterHandler(11, escapedStringRule);
			string brackets = CharTable.GetSignifier(14);
			if (brackets != null) RegisterHandler(0, brackets.ToCharArray(), bracketHandler);
			RegisterHandler(0, CharTable.GetSignifier(7)[0], stringHandler);
			RegisterHandler(0, '"', doubleQuoteHandler);
			RegisterHandler(2, quotedStringRule);
			RegisterHandler(3, quotedStringRule);
			RegisterHandler(8, endOfLineHandler);
			// Blanks in state 8 also go to ScanWhitespace, which switches to state 6 when they
			// reach the line end.
			RegisterHandler(8, blanks, whitespaceHandler);
			RegisterHandler(0, (CharTable.GetSignifier(16) + CharTable.GetSignifier(25)).ToCharArray(), parameterHandler);
			RegisterHandler(0, identifierHandler);
		}

		/// <summary>
		/// Adds the finished line's length before the base moves on, then that line's separator
		/// length; for "SELECT 1" followed by CRLF, lineOffset grows by 8 + 2. No separator is
		/// added after the last stored line, and false is returned once lineIndex passes lockedEnd.
		/// </summary>
		protected override bool AdvanceToNextLine() {
			bool hadLine = GetSourceLines() != null && currentLine != null;
			if (hadLine) lineOffset += currentLine.Length;
			bool result = base.AdvanceToNextLine();
			if (lockedEnd >= 0 && lineIndex > lockedEnd) return false;
			if (hadLine && lineIndex < GetSourceLines().Count) lineOffset += GetLineSeparatorLength(lineIndex - 1);
			return result;
		}

		/// <summary>
		/// Adds the separator of the line before lineIndex, so lineOffset stays aligned when the
		/// base skips a line.
		/// </summary>
		protected override void OnLineSkipped() {
			base.OnLineSkipped();
			lineOffset += GetLineSeparatorLength(lineIndex - 1);
		}

		/// <summary>
		/// State 6, left after a line comment, an end-of-line token or trailing blanks, is turned
		/// into 0 so each new line starts fresh. The token type comes back in dialect form through
		/// MapFromCanonical, which ReadRange reverses.
		/// </summary>
		public override int ScanToken(int state, int line, string text, ref int position, ref int length, ref int tokenType) {
			if (state == 6) state = 0;
			int result = base.ScanToken(state, line, text, ref position, ref length, ref tokenType);
			tokenType = CharTable.MapFromCanonical(tokenType);
			return result;
		}

		/// <summary>
		/// Extends tokenEnd over characters with flag class 27 for the first character and 26 after
		/// it, while watching for pattern. Once the whole pattern has been read, tokenEnd moves
		/// back to the first character of that match so the token stops just before it. With a
		/// two-character pattern found at indexes 2 and 3 after a start of 0, tokenEnd ends at 2.
		/// The result is true only when at least one character was kept, so a pattern right at the
		/// start gives false.
		/// </summary>
		protected bool ScanDelimitedPattern(bool first) {
			int charClass = first ? 27 : 26;
			int start = tokenEnd;
			int length = currentLine.Length;
			int matched = 0;
			while (tokenEnd < length) {
				char ch = currentLine[tokenEnd];
				if (!CharTable.ContainsAnyFlag(ch, new int[] { charClass })) break;
				if (ch == pattern[matched]) {
					matched++;
					if (matched == pattern.Length) {
						tokenEnd = tokenEnd - matched + 1;
						break;
					}
				} else {
					matched = 0;
				}
				tokenEnd++;
				charClass = 26;
			}
			return tokenEnd > start;
		}

		/// <summary>
		/// Tests run in order: no flags gives 1, all digit-mask bits 9, all letter-mask bits
		/// without any exclude bit 8, any special bit 7, all number-mask bits 7 only when the token
		/// starts its line, and anything else 0.
		/// </summary>
		protected virtual int ClassifyToken(int tokenType) {
			int flags = CharTable.GetFlags(tokenType);
			if (flags == 0) return 1;
			if ((flags & GetDigitMask()) == GetDigitMask()) return 9;
			if ((flags & GetLetterMask()) == GetLetterMask() && (flags & GetExcludeMask()) == 0) return 8;
			if ((flags & GetSpecialMask()) != 0) return 7;
			if ((flags & GetNumberMask()) == GetNumberMask() && IsLineStart) return 7;
			return 0;
		}

		/// <summary>
		/// A line listed in the LF index list ends with a one-character separator; every other line
		/// uses NewLineText's length, e.g. 2 for CRLF. BinarySearch needs that list sorted
		/// ascending.
		/// </summary>
		private int GetLineSeparatorLength(int line) {
			TextLines lines = GetSourceLines();
			if (lines != null && lines.GetLfLineIndexes() != null && (lines.GetLfLineIndexes() as List<int>).BinarySearch(line) > -1) {
				return 1;
			}
			return NewLineText.Length;
		}

		public IToken Get(int index) {
			throw new NotSupportedException("The method or operation is not implemented.");
		}

		/// <summary>
		/// k = 1 is the current token, k &gt; 1 looks ahead and k &lt; 0 looks back through
		/// tokenBuffer; k = 0 throws. On a fresh stream, the first call fetches the first token, or
		/// takes tokenBuffer[0] in replay mode. Outside replay mode, lookahead fetches and appends
		/// missing tokens so the buffer stays contiguous, and it stops early at a token with a
		/// negative index. With tokenIndex 3, LT(-1) is tokenBuffer[2], and LT(3) reads entries 4
		/// and 5 and returns entry 5.
		/// </summary>
		public virtual IToken LT(int k) {
			// After MarkExhausted, a pending end token is built once as an empty SqlToken at the
			// cursor and appended. Later calls return it while it is current, and EofToken
			// otherwise.
			if (exhausted) {
				if (!replayMode && pendingEof) {
					pendingEof = false;
					tokenStart = tokenEnd;
					currentToken = new SqlToken(GetSourceLines(), CharTable.GetEndTokenType(), lineIndex, tokenStart, tokenEnd);
					tokenIndex++;
					tokenBuffer.Add(currentToken);
					return currentToken;
				}
				if (currentToken.TokenIndex == CharTable.GetEndTokenType()) return currentToken;
			}
			if (exhausted) return BaseToken.EofToken;
			IToken token = currentToken;
			if (token == null && tokenIndex == 0) {
				if (replayMode) {
					token = currentToken = tokenBuffer[0];
				} else {
					token = currentToken = FetchToken();
					tokenBuffer.Add(token);
				}
			}
			// Lookback is checked first, so it still works when the current token is the
			// end-of-input token; lookahead from there always gives EofToken.
			if (k < 0) {
				int index = tokenIndex + k;
				if (index < 0) return null;
				token = tokenBuffer[index];
			} else if (currentToken.TokenIndex == -1) {
				token = BaseToken.EofToken;
			} else if (k > 1) {
				for (int i = 1; i < k; i++) {
					int index = tokenIndex + i;
					if (!replayMode && index >= tokenBuffer.Count) {
						token = FetchToken();
						tokenBuffer.Add(token);
					} else {
						token = tokenBuffer[index];
					}
					if (token.TokenIndex < 0) break;
				}
			} else if (k == 0) {
				throw new ArgumentException("k cannot be 0");
			}
			// Every call that reaches here records its result for LastToken.
			lastToken = token;
			return token;
		}

		public string ToTokenString(IToken start, IToken stop) {
			return string.Empty;
		}

		public string ToStringBetween(int start, int stop) {
			return string.Empty;
		}

		public ITokenHolder TokenSource {
			get { return null; }
		}

		/// <summary>
		/// When pendingEof is set and the current line is used up, an empty end token type is
		/// returned once before normal scanning continues.
		/// </summary>
		public override int ReadTokenType() {
			if (currentLine != null && pendingEof && tokenEnd >= currentLine.Length) {
				pendingEof = false;
				tokenStart = tokenEnd;
				return CharTable.GetEndTokenType();
			}
			return base.ReadTokenType();
		}

		private IToken FetchToken() {
			bool continued = false;
			int startLine = 0;
			int startColumn = 0;
			int tokenType;
			while ((tokenType = ParseNextToken()) > -1) {
				if (IsContinuationState()) {
					if (!continued) {
						startLine = lineIndex;
						startColumn = tokenStart;
					}
					continued = true;
				} else {
					if (continued) return CreateToken(tokenType, startLine, lineIndex, startColumn, tokenEnd);
					return CreateToken(tokenType, lineIndex, lineIndex, tokenStart, tokenEnd);
				}
			}
			if (continued) {
				return CreateToken(CharTable.MapFromCanonical(32), startLine, lineIndex - 1, startColumn, GetSourceLines().GetLine(lineIndex - 1).Length);
			}
			return BaseToken.EofToken;
		}

		private SqlToken CreateToken(int tokenType, int startLine, int endLine, int startColumn, int endColumn) {
			SqlToken token = new SqlToken(GetSourceLines(), tokenType, startLine, endLine, startColumn, endColumn);
			// The absolute positions are read when the token is created, so the token must be
			// built right after scanning, before lineOffset changes. A token that spans lines
			// takes its start from its first line and column.
			token.StartOffset = startLine == lineIndex ? AbsoluteTokenEnd : GetSourceLines().GetOffset(startColumn, startLine);
			token.StopOffset = AbsoluteCursor;
			return token;
		}

		/// <summary>
		/// The low 16 bits hold the scan state; 1, 2, 3, 10, 11, 12 and 15 mean a construct is
		/// still open. With pendingEof set, the state is forced to 0 and false is returned, so the
		/// open construct ends as a token on this line instead of joining the next.
		/// </summary>
		private bool IsContinuationState() {
			int state = GetState() & 65535;
			bool continued;
			switch (state) {
				case 1:
				case 2:
				case 3:
				case 10:
				case 11:
				case 12:
				case 15:
					continued = true;
					break;
				default:
					continued = false;
					break;
			}
			if (continued && pendingEof) {
				SetState(0);
				return false;
			}
			return continued;
		}

		/// <summary>
		/// Advances to the next token, except when the current one is EofToken. Tokens already read
		/// by lookahead come from the buffer; only past its end is a new one fetched and appended.
		/// Reaching a buffered end token clears pendingEof, so no second end token is produced.
		/// </summary>
		public void Consume() {
			if (currentToken != BaseToken.EofToken) tokenIndex++;
			if (tokenIndex < tokenBuffer.Count) {
				currentToken = tokenBuffer[tokenIndex];
				if (currentToken.TokenIndex == CharTable.GetEndTokenType() && pendingEof) {
					pendingEof = false;
				}
				return;
			}
			currentToken = FetchToken();
			tokenBuffer.Add(currentToken);
		}

		/// <summary>
		/// Mark only reports the position; Index also saves it in markedIndex for the parameterless
		/// Reset.
		/// </summary>
		public int Mark() {
			return tokenIndex;
		}

		public int LA(int i) {
			IToken token = LT(i);
			return token.TokenIndex;
		}

		public int Index() {
			return markedIndex = tokenIndex;
		}

		public void Rewind(int marker) {
		}

		/// <summary>
		/// Returns to the position saved by the most recent Index call.
		/// </summary>
		public void Reset() {
			Release(markedIndex);
		}

		public void Seek2(int index) {
			Release(index);
		}

		/// <summary>
		/// Index 0 rewinds fully, also clearing exhausted, and gives a null current token when the
		/// buffer is empty. Any other index at or before tokenIndex moves back without touching
		/// exhausted; a later index throws ArgumentException. With tokenIndex 5, Release(2) makes
		/// tokenBuffer[2] current and Release(7) throws.
		/// </summary>
		public void Release(int index) {
			if (index == 0) {
				currentToken = tokenBuffer.Count == 0 ? null : tokenBuffer[0];
				tokenIndex = 0;
				exhausted = false;
				return;
			}
			if (index <= tokenIndex) {
				tokenIndex = index;
				currentToken = tokenBuffer[tokenIndex];
				return;
			}
			throw new ArgumentException("ITokenStream::Seek(): Wrong input index");
		}

		public int Count() {
			return 0;
		}

		public override void Reset2() {
			ClearState();
			base.Reset2();
		}

		public override void Reset(int line, int column, int state) {
			if (lockedStart >= 0 && lockedStart > line) {
				line = lockedStart;
				column = 0;
			}
			ClearState();
			if (GetSourceLines() != null) lineOffset = GetSourceLines().GetOffset(column, line);
			base.Reset(line, column, state);
		}

		/// <summary>
		/// Switching on rewinds to the start of the existing buffer without clearing it, so the
		/// same tokens are read again; switching off calls Reset2, which clears the buffer through
		/// ClearState.
		/// </summary>
		public void SetReplayMode(bool replay) {
			replayMode = replay;
			exhausted = false;
			skipTrivia = false;
			if (replay) {
				tokenIndex = 0;
				currentToken = null;
				return;
			}
			Reset2();
		}

		/// <summary>
		/// Same replay rewind as SetReplayMode, but leaving replay restarts scanning at the given
		/// line, column and state, and skipTrivia is kept.
		/// </summary>
		public void ResetPosition(int line, int column, int state, bool replay) {
			replayMode = replay;
			exhausted = false;
			if (replay) {
				currentToken = null;
				tokenIndex = 0;
				return;
			}
			Reset(line, column, state);
		}

		/// <summary>
		/// quoteChar returns to the first character of signifier 24, the opener that
		/// ReadQuoteEscape and ScanBracketOrQuote compare with. collectTokens is left as it is;
		/// only its pendingTokens list is emptied.
		/// </summary>
		private void ClearState() {
			escaped = false;
			quoteChar = CharTable.GetSignifier(24)[0];
			replayMode = false;
			skipTrivia = false;
			currentToken = null;
			tokenIndex = 0;
			tokenBuffer.Clear();
			pendingTokens.Clear();
			exhausted = false;
		}

		/// <summary>
		/// Each mask must share a bit with ClassifyChar of the character at the same offset; the
		/// result is false when the characters would run past the line end. At "-5", masks {
		/// SignFlag, DecimalDigitFlag | BinaryDigitFlag } match.
		/// </summary>
		protected bool MatchesAt(int position, int[] masks) {
			bool result = false;
			if (position + masks.Length - 1 < currentLine.Length) {
				int i = 0;
				for (; i < masks.Length; i++) {
					if ((ClassifyChar(currentLine[position + i]) & masks[i]) == 0) break;
				}
				if (i == masks.Length) result = true;
			}
			return result;
		}

		/// <summary>
		/// Walks a numeric literal as a small state machine in which state holds the character
		/// classes allowed next. Tracing "12.5e3" with exponents allowed: the digits keep the float
		/// stage, the dot switches to the identifier stage, '5' drops the stage bits, 'e' is taken
		/// because a digit follows it, and '3' ends the scan with no stage bit set. The result is 2
		/// when the number began with a dot or the float stage was left, and 33 when it wasn't, as
		/// for "12".
		/// </summary>
		protected virtual int ScanNumber(bool startsWithDot, bool allowExponent) {
			int state = startsWithDot ? DotFlag : FloatStateFlag | DecimalDigitFlag;
			bool stop = false;
			while (tokenEnd < currentLine.Length) {
				switch (ClassifyChar(currentLine[tokenEnd])) {
					case DecimalDigitFlag:
					case BinaryDigitFlag:
						bool accepted = false;
						if ((state & DecimalDigitFlag) != 0) {
							state &= ~DecimalDigitFlag;
							if ((state & FloatStateFlag) != 0) {
								state = FloatStateFlag | DotFlag | DecimalDigitFlag;
								if (allowExponent) state |= ExponentFlag;
								// With ignoreCase the dot is not allowed after integer digits, so
								// "12.5" ends at "12".
								if (ignoreCase) state &= ~DotFlag;
								accepted = true;
							} else if ((state & IdentifierStateFlag) != 0) {
								state = DecimalDigitFlag;
								if (allowExponent) state |= ExponentFlag;
								accepted = true;
							} else if ((state | OperatorStateFlag) != 0) {
								state |= DecimalDigitFlag;
								accepted = true;
							}
						}
						if (!accepted) stop = true;
						break;
					case DotFlag:
						if ((state & DotFlag) != 0 && SupportsDoubleDot()) {
							state = IdentifierStateFlag | DecimalDigitFlag;
							if (allowExponent) state |= ExponentFlag;
						} else {
							stop = true;
						}
						break;
					case SignFlag:
						// A sign is taken only once an exponent 'e' has been read, and only when a
						// digit follows it.
						if ((state & SignFlag) != 0 && MatchesAt(tokenEnd + 1, new int[] { DecimalDigitFlag | BinaryDigitFlag })) {
							state = OperatorStateFlag | DecimalDigitFlag;
						} else {
							stop = true;
						}
						break;
					case HexLetterFlag:
						if (char.ToUpperInvariant(currentLine[tokenEnd]) == 'E' && (state & ExponentFlag) != 0 &&
							(MatchesAt(tokenEnd + 1, new int[] { DecimalDigitFlag | BinaryDigitFlag }) ||
							 MatchesAt(tokenEnd + 1, new int[] { SignFlag, DecimalDigitFlag | BinaryDigitFlag }))) {
							state = DecimalDigitFlag | SignFlag;
						} else {
							stop = true;
						}
						break;
					default:
						stop = true;
						break;
				}
				if (stop) break;
				tokenEnd++;
			}
			if (startsWithDot || (state & FloatStateFlag) == 0) return 2;
			return 33;
		}

		/// <summary>
		/// A derived lexer returning false makes every dot end the number.
		/// </summary>
		protected virtual bool SupportsDoubleDot() {
			return true;
		}

		/// <summary>
		/// After X' (hex false), it reads hex digits up to a closing quote, consumes that quote and
		/// returns true; it returns false on any other character or at the line end. After 0x (hex
		/// true), it reads hex digits and returns true at the first other character, but false when
		/// the digits run to the line end. "X'1F'" read from '1' ends past the final quote with
		/// true.
		/// </summary>
		protected bool ScanQuoted(bool hex) {
			bool result = false;
			for (; tokenEnd < currentLine.Length; tokenEnd++) {
				if (!hex) {
					if (currentLine[tokenEnd] == '\'') {
						tokenEnd++;
						result = true;
						break;
					}
					if (IsHexDigit(currentLine[tokenEnd])) continue;
					result = false;
					break;
				}
				if (!IsHexDigit(currentLine[tokenEnd])) {
					result = true;
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// Like the quoted mode of ScanQuoted, but only '0' and '1' are allowed: B'101' is accepted
		/// and B'102' is not.
		/// </summary>
		private bool ScanBinaryDigits() {
			bool result = false;
			while (tokenEnd < currentLine.Length) {
				if (currentLine[tokenEnd] == '\'') {
					tokenEnd++;
					result = true;
					break;
				}
				if (!IsBinaryDigit(currentLine[tokenEnd])) {
					result = false;
					break;
				}
				tokenEnd++;
			}
			return result;
		}

		/// <summary>
		/// The tests run in order, so "0x" followed by a hex digit is never read as a decimal
		/// number. ignoreCase governs only the case of "0x"; X' and B' match in either case. "0x1A"
		/// gives Start, "x'0A'" InClause, "b'10'" InExpression, ".5" or "7" InAlias, and anything
		/// else Done. The first three need at least three characters from position.
		/// </summary>
		protected ParseState ScanLiteralPrefix(int position, bool ignoreCase) {
			if (position + 2 < currentLine.Length &&
				currentLine.IndexOf("0x", position, 2, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal) == position &&
				IsHexDigit(currentLine[position + 2])) {
				return ParseState.Start;
			}
			if (position + 2 < currentLine.Length && char.ToUpperInvariant(currentLine[position]) == 'X' &&
				MatchesAt(position + 1, new int[] { QuoteFlag })) {
				return ParseState.InClause;
			}
			if (position + 2 < currentLine.Length && char.ToUpperInvariant(currentLine[position]) == 'B' &&
				MatchesAt(position + 1, new int[] { QuoteFlag })) {
				return ParseState.InExpression;
			}
			if (MatchesAt(position, new int[] { DotFlag, DecimalDigitFlag | BinaryDigitFlag }) ||
				MatchesAt(position, new int[] { DecimalDigitFlag | BinaryDigitFlag })) {
				return ParseState.InAlias;
			}
			return ParseState.Done;
		}

		/// <summary>
		/// Dispatches on the prefix kind: plain numbers go to ScanNumber, X'...' and 0x... give 28,
		/// and B'...' gives 27. When X' or B' isn't closed properly, tokenEnd returns to the start
		/// and the text is scanned as an identifier instead; 0x keeps whatever hex digits were
		/// read.
		/// </summary>
		protected virtual int ScanNumericLiteral() {
			int result = 2;
			int start = tokenEnd;
			ParseState kind = ScanLiteralPrefix(tokenEnd, allowLiteralPrefix);
			if (kind == ParseState.Done) return ScanIdentifierOrKeyword();
			switch (kind) {
				case ParseState.InAlias:
					bool startsWithDot = ClassifyChar(currentLine[tokenEnd]) == DotFlag;
					// With ignoreCase a leading dot never starts a number, and exponents are
					// allowed only when ignoreCase is off.
					if (startsWithDot && ignoreCase) {
						tokenEnd = start;
						return ScanIdentifierOrKeyword();
					}
					result = ScanNumber(startsWithDot, !ignoreCase);
					break;
				case ParseState.InClause:
					result = 28;
					tokenEnd += 2;
					if (!ScanQuoted(false)) {
						tokenEnd = start;
						return ScanIdentifierOrKeyword();
					}
					break;
				case ParseState.InExpression:
					result = 27;
					tokenEnd += 2;
					if (!ScanBinaryDigits()) {
						tokenEnd = start;
						return ScanIdentifierOrKeyword();
					}
					break;
				case ParseState.Start:
					result = 28;
					tokenEnd += 2;
					ScanQuoted(true);
					break;
				default:
					return ScanIdentifierOrKeyword();
			}
			return result;
		}

		/// <summary>
		/// Calls the base only on a whitespace character, so it is not entered at the line end or
		/// on other text.
		/// </summary>
		protected override void SkipWhitespace() {
			if (tokenEnd < currentLine.Length && char.IsWhiteSpace(currentLine, tokenEnd)) base.SkipWhitespace();
		}

		/// <summary>
		/// When characters of flag classes 27 and 26 were read, the lower-cased text is looked up
		/// through GetTokenTypeOf with 1; otherwise the scan falls back to ScanIdentifier.
		/// </summary>
		protected virtual int ScanIdentifierOrKeyword() {
			if (!ScanDelimitedPattern(true)) return ScanIdentifier();
			return CharTable.GetTokenTypeOf(GetTokenText().ToLower(CultureInfo.InvariantCulture), 1);
		}

		/// <summary>
		/// MatchesSequence always moves tokenEnd forward by at least one character, so this never
		/// yields an empty token. Text matching pattern gives 17; otherwise the consumed text is
		/// looked up through GetTokenTypeOf with 14.
		/// </summary>
		protected virtual int ScanIdentifier() {
			if (MatchesSequence(pattern)) return 17;
			return CharTable.GetTokenTypeOf(GetTokenText(), 14);
		}

		/// <summary>
		/// Skips the marker character and reads the name characters that follow. The first
		/// character of signifier 16 needs such a name, while that of signifier 25 must stand
		/// alone; either way 19 is returned. Any other case restores tokenEnd and scans the text as
		/// an identifier.
		/// </summary>
		private int ScanParameterMarker() {
			int start = tokenEnd;
			tokenEnd = start + 1;
			bool found = ScanDelimitedPattern(false);
			if ((found && currentLine[start] == CharTable.GetSignifier(16)[0]) || (!found && currentLine[start] == CharTable.GetSignifier(25)[0])) {
				return 19;
			}
			tokenEnd = start;
			return ScanIdentifier();
		}

		/// <summary>
		/// Returns 5 for the blanks; in state 8, blanks that reach the line end switch to state 6
		/// so the next line starts in state 0.
		/// </summary>
		protected int ScanWhitespace() {
			SkipWhitespace();
			if (GetState() == 8 && tokenEnd == currentLine.Length) SetState(6);
			return 5;
		}

		/// <summary>
		/// The first character of a comment prefix may also start a number, so the full prefix is
		/// tried first and a number second.
		/// </summary>
		private int ScanCommentOrNumber() {
			if (IsCommentStart()) return ScanLineComment();
			return ScanNumericLiteral();
		}

		protected virtual bool IsCommentStart() {
			return MatchesLiteral(CharTable.GetSignifier(8));
		}

		/// <summary>
		/// Sets state 6 so the next line starts fresh. At line start, the word is upper-cased and
		/// matched against signifiers 21 and 20, giving 10 or 16; if text follows, state 8 hands
		/// the rest of the line to ScanToEndOfLine and ScanWhitespace. Any other comment takes the
		/// rest of the line as type 4.
		/// </summary>
		private int ScanLineComment() {
			SetState(6);
			if (IsLineStart) {
				SkipIdentifier();
				int tokenType = 0;
				string word = GetTokenText().ToUpper(CultureInfo.InvariantCulture);
				if (CharTable.MatchesAnySignifier(word, new int[] { 21 })) {
					tokenType = 10;
				} else if (CharTable.MatchesAnySignifier(word, new int[] { 20 })) {
					tokenType = 16;
				}
				if (tokenType != 0) {
					if (tokenEnd < currentLine.Length) SetState(8);
					return tokenType;
				}
			}
			tokenEnd = currentLine.Length;
			return 4;
		}

		/// <summary>
		/// A full signifier 1 opens a block that runs to signifier 0, possibly over several lines;
		/// otherwise the text is an identifier.
		/// </summary>
		protected virtual int ScanPrefixedName() {
			if (MatchesLiteral(CharTable.GetSignifier(1))) return ScanUntilTerminator();
			return ScanIdentifier();
		}

		/// <summary>
		/// MatchesSequence advances at least one character per call, so the loop always ends.
		/// Without the terminator by the line end, state 1 makes the next line continue the block
		/// and FetchToken joins the pieces; with it, state 0 resumes normal scanning. The block is
		/// typed 4.
		/// </summary>
		protected virtual int ScanUntilTerminator() {
			bool found = false;
			while (!found && tokenEnd < currentLine.Length) {
				found = MatchesSequence(CharTable.GetSignifier(0));
			}
			if (!found) SetState(1);
			else SetState(0);
			return 4;
		}

		protected virtual int ScanString() {
			return ScanQuotedString();
		}

		/// <summary>
		/// ReadStringEscape picks the closing quote: the opener in state 0, or the one implied by
		/// state 2 or 3 on a continued line. The first occurrence of that character closes the
		/// string; otherwise the state stays 2 or 3 so the next line continues it. Always returns
		/// 13.
		/// </summary>
		protected virtual int ScanQuotedString() {
			bool closed = false;
			char quote;
			int state = ReadStringEscape(out quote);
			while (!closed && tokenEnd < currentLine.Length) {
				closed = currentLine[tokenEnd++] == quote;
			}
			if (!closed) SetState(state);
			else SetState(0);
			return 13;
		}

		protected int ScanEscapedName() {
			return ScanEscapedString();
		}

		/// <summary>
		/// In state 0 the opener is consumed, and the state becomes 10 when it is the first
		/// character of signifier 24 and 11 otherwise. On a continued line, state 10 restores that
		/// character and any other state uses GetEscapeChar.
		/// </summary>
		protected int ReadQuoteEscape(out char quote) {
			int state = GetState();
			if (GetState() == 0) {
				quote = currentLine[tokenEnd++];
				state = quote == CharTable.GetSignifier(24)[0] ? 10 : 11;
			} else if (GetState() == 10) {
				quote = CharTable.GetSignifier(24)[0];
			} else {
				quote = GetEscapeChar();
			}
			return state;
		}

		protected virtual char GetEscapeChar() {
			return '"';
		}

		/// <summary>
		/// The same scheme for strings: the first character of signifier 7 maps to state 2, and any
		/// other opener maps to 3, which resumes with '"'.
		/// </summary>
		protected virtual int ReadStringEscape(out char quote) {
			int state = GetState();
			if (GetState() == 0) {
				quote = currentLine[tokenEnd++];
				state = quote == CharTable.GetSignifier(7)[0] ? 2 : 3;
			} else if (GetState() == 2) {
				quote = CharTable.GetSignifier(7)[0];
			} else {
				quote = '"';
			}
			return state;
		}

		/// <summary>
		/// Returns 30 when reached from ScanBracketOrQuote and 3 otherwise. The escape is signifier
		/// 23's first character, and doubled closers stay inside the name. An unclosed name keeps
		/// state 10 or 11 and the escaped flag, so the next line continues with the same type;
		/// closing clears both.
		/// </summary>
		protected virtual int ScanEscapedString() {
			int result = escaped ? 30 : 3;
			char quote;
			int state = ReadQuoteEscape(out quote);
			if (!ScanUntilChar(quote, CharTable.GetSignifier(23)[0], true)) {
				SetState(state);
			} else {
				SetState(0);
				escaped = false;
			}
			return result;
		}

		/// <summary>
		/// A bracket followed directly by the first character of signifier 24 is skipped, and the
		/// rest is scanned as an escaped name typed 30; any other bracket starts an identifier or
		/// keyword.
		/// </summary>
		protected virtual int ScanBracketOrQuote() {
			if (tokenEnd + 1 < currentLine.Length && currentLine[tokenEnd + 1] == CharTable.GetSignifier(24)[0]) {
				escaped = true;
				tokenEnd++;
				return ScanEscapedString();
			}
			return ScanIdentifierOrKeyword();
		}

		/// <summary>
		/// Reached in state 8: the rest of the line becomes one token of type 10, and state 6
		/// starts the next line fresh.
		/// </summary>
		private int ScanToEndOfLine() {
			tokenEnd = currentLine.Length;
			SetState(6);
			return 10;
		}

		/// <summary>
		/// True when only whitespace precedes tokenStart on the line.
		/// </summary>
		protected bool IsLineStart {
			get {
				if (tokenStart != 0) return currentLine.Substring(0, tokenStart).TrimStart().Length == 0;
				return true;
			}
		}

		/// <summary>
		/// Advances tentatively by literal's length, and moves back unless the token text then
		/// equals literal.
		/// </summary>
		protected bool MatchesLiteral(string literal) {
			tokenEnd += literal.Length;
			bool matched = GetTokenText() == literal;
			if (!matched) tokenEnd -= literal.Length;
			return matched;
		}

		/// <summary>
		/// Reads up to the closing quote. An escape character skips the character after it, and
		/// with allowDoubling a quote followed by another quote is kept as content and the scan
		/// goes on. For quote '"' over a""b" followed by a space, the first pair is content, the
		/// quote after b closes, and the scan stops at the space with true. Returns false when the
		/// line ends with the text still open; '\0' turns escape handling off.
		/// </summary>
		protected bool ScanUntilChar(char quote, char escape, bool allowDoubling) {
			bool closed = false;
			bool doubled = false;
			while (tokenEnd < currentLine.Length) {
				doubled = false;
				if (closed) {
					doubled = currentLine[tokenEnd] == quote;
					if (!doubled) break;
				}
				closed = currentLine[tokenEnd] == quote && !doubled;
				if (escape != '\0' && currentLine[tokenEnd] == escape) tokenEnd++;
				if (!allowDoubling && closed) break;
				tokenEnd++;
			}
			return closed;
		}

		/// <summary>
		/// Matches sequence at tokenEnd and always advances by at least one character: by the whole
		/// length on a match, by one otherwise. When the first character differs, it steps one.
		/// Otherwise it jumps ahead, steps back to one past the start if the token text grew by
		/// less than the sequence length, and compares the text's tail backward. With sequence "ab"
		/// at "ax", tokenEnd moves forward 2, 'x' differs from 'b', and it ends one past the start.
		/// </summary>
		protected bool MatchesSequence(string sequence) {
			bool matched = false;
			if (currentLine[tokenEnd] != sequence[0]) {
				tokenEnd++;
				return matched;
			}
			int lengthBefore = GetTokenText().Length;
			tokenEnd += sequence.Length;
			string text = GetTokenText();
			if (text.Length - lengthBefore < sequence.Length) {
				tokenEnd -= sequence.Length - 1;
				return matched;
			}
			int textIndex = text.Length;
			int sequenceIndex = sequence.Length;
			for (int i = 0; i < sequence.Length; i++) {
				matched = text[--textIndex] == sequence[--sequenceIndex];
				if (!matched) break;
			}
			if (!matched) tokenEnd -= sequence.Length - 1;
			return matched;
		}

		/// <summary>
		/// Space and tab, then every character of chars lacking both flag classes 7 and 26, so a
		/// character may appear twice.
		/// </summary>
		public IList<char> GetSkipCharacters(string chars) {
			IList<char> result = new List<char>(chars.Length + 1);
			result.Add(' ');
			result.Add('\t');
			foreach (char ch in chars) {
				if (!CharTable.ContainsAnyFlag(ch, new int[] { 7, 26 })) result.Add(ch);
			}
			return result;
		}

		/// <summary>
		/// Scans one token of text from position, moves position past it, and returns its canonical
		/// type, or -1 when nothing was found. state goes in and out, so lines can be fed one after
		/// another while an open string or block carries over.
		/// </summary>
		public int ReadRange(ref int state, string text, ref int position, int line) {
			int length = 0;
			int tokenType = -1;
			state = ScanToken(state, line, text, ref position, ref length, ref tokenType);
			position = position + length;
			if (tokenType < 0) return -1;
			return CharTable.MapToCanonical(tokenType);
		}

		public IList<string> Lines {
			get { return GetSourceLines(); }
		}

		/// <summary>
		/// Unlike SetSource, this is a direct cast, so a list that isn't TextLines throws
		/// InvalidCastException.
		/// </summary>
		public void SetLines(IList<string> lines) {
			SetSourceLines((TextLines)lines);
		}

		public int LockedEnd {
			get { return lockedEnd; }
		}

		public void SetLockedEnd(int value) {
			lockedEnd = value;
		}

		public int LockedStart {
			get { return lockedStart; }
		}

		public void SetLockedStart(int value) {
			lockedStart = value;
		}

		/// <summary>
		/// Replaces the stored lines with the file's lines, read with Encoding.Default.
		/// </summary>
		public void LoadFile(string path) {
			if (GetSourceLines() == null) SetSourceLines(new TextLines());
			StreamReader reader = new StreamReader(path, Encoding.Default);
			TextLines lines = GetSourceLines();
			lines.Clear();
			try {
				string line;
				while ((line = reader.ReadLine()) != null) lines.Add(line);
			} finally {
				// An empty file still leaves one empty line, and the reader is closed even if
				// reading fails.
				if (lines.Count == 0) lines.Add(string.Empty);
				reader.Close();
			}
		}

		/// <summary>
		/// Throws NotSupportedException unless a derived class overrides it.
		/// </summary>
		public virtual object Clone() {
			throw new NotSupportedException();
		}
	}
}
