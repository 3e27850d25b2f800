using System;
using Antlr.Runtime;

namespace Devart.Data.Internal.Parser {
	/// <summary>
	/// Token whose text is cut lazily from a TextLines buffer. The base gets a null stream, so text
	/// comes only from SourceLines or from an explicit set.
	/// </summary>
	internal class SqlToken : CommonToken {
		/// <summary>
		/// Single-line form: the last line index is set equal to the first line.
		/// </summary>
		public SqlToken(TextLines lines, int tokenType, int firstLine, int start, int stop)
			: base (null, tokenType, 0, start, stop) {
			this.SourceLines = lines;
			line = firstLine;
			StopIndex2 = firstLine;
		}
		public SqlToken(TextLines lines, int tokenType, int firstLine, int lastLine, int start, int stop)
			: base (null, tokenType, 0, start, stop) {
			this.SourceLines = lines;
			line = firstLine;
			StopIndex2 = lastLine;
		}
		/// <summary>
		/// Index of the token's last line. getSourceCode reads every line from line through this
		/// one, inclusive.
		/// </summary>
		public int StopIndex2;
		public bool IsComplete;
		public int StartOffset;
		public int StopOffset;
		public TextLines SourceLines;

		/// <summary>
		/// The text is built on first read and cached in text. Later reads return the cached string
		/// without going back to SourceLines.
		/// </summary>
		public override string Text {
			get {
				return text != null ? text : getSourceCode();
			}
		}

		public TokenSpan GetTokenRange() {
			return new TokenSpan(StartIndex, line, StopIndex, StopIndex2);
		}

		/// <summary>
		/// The start index is a column in the first line and the stop index is an exclusive column
		/// in the last line. Example: one line "SELECT a" with start 0 and stop 6 gives a length of
		/// 6 and the text "SELECT". Middle lines are taken whole, and each line's own separator is
		/// kept between lines but not after the last one.
		/// </summary>
		string getSourceCode() {
			text = String.Empty;
			for (int i = line; i <= StopIndex2; i++) {
				string curText = SourceLines.GetLine(i);
				int firstIndex = (i == line) ? GetStartIndex() : 0;
				int lastIndex = (i == StopIndex2) ? GetStopIndex() - firstIndex : curText.Length - firstIndex;
				text += curText.Substring(firstIndex, lastIndex) + ((i < StopIndex2)
					? SourceLines.GetLineSeparatorAt(i) : "");
			}
			return text;
		}
	}
}

namespace Antlr.Runtime {
	[Serializable]
	internal abstract class BaseToken : IToken {
		public const int DefaultChannel = 0;
		public const int SkipChannel = 2;
		public const int FirstTokenType = 1;
		public const int HiddenChannel = 99;
		public const int InvalidTokenType = 0;
		public const int MaxTokenType = 3;

		public abstract int Type { get; set; }
		public abstract int Line { get; set; }
		public abstract int CharPositionInLine { get; set; }
		public abstract int Channel { get; set; }
		public abstract int TokenIndex { get; set; }

		protected BaseToken() {
		}

		public virtual string Text {
			get { return null; }
			set { }
		}

		public static readonly int EofTokenType = -1;
		public static readonly BaseToken InvalidToken = new CommonToken(InvalidTokenType);
		public static readonly BaseToken EofToken = new CommonToken(EofTokenType);
		public static readonly int MinTokenType = 4;
		public static readonly BaseToken SkipToken = new CommonToken(0);
	}

	[Serializable]
	internal class CommonToken : BaseToken {
		protected internal int channel = DefaultChannel;
		protected internal int charPositionInLine = -1; // set to invalid position
		protected internal int tokenIndex = -1;
		/// <summary>
		/// This field is not serialized, so a deserialized token has text only if it was cached or
		/// set beforehand; otherwise Text returns null.
		/// </summary>
		[System.NonSerialized]
		protected internal ICharStream InputStream;
		protected internal int line;
		protected internal int StartIndex;
		protected internal int StopIndex;
		protected internal string text;
		protected internal int TokenType;

		/// <summary>
		/// Constructs a new CommonToken as a copy of another Token This is a shallow copy
		/// </summary>
		public CommonToken(IToken oldToken) {
			this.text = oldToken.Text;
			this.TokenType = oldToken.TokenIndex;
			this.line = oldToken.CharPositionInLine;
			this.tokenIndex = oldToken.Channel;
			this.charPositionInLine = oldToken.Line;
			this.channel = oldToken.Type;
		}
		public CommonToken(int type) {
			this.TokenType = type;
		}
		public CommonToken(int type, string text) {
			this.TokenType = type;
			this.channel = DefaultChannel;
			this.text = text;
		}
		public CommonToken(ICharStream input, int type, int channel, int start, int stop) {
			this.InputStream = input;
			this.TokenType = type;
			this.channel = channel;
			this.StartIndex = start;
			this.StopIndex = stop;
		}

		/// <summary>
		/// Control characters are escaped so the text stays on one line: a newline prints as a
		/// backslash followed by n. The channel part is added only when the channel field is
		/// positive.
		/// </summary>
		public override string ToString() {
			string channelStr = "";
			if (channel > 0)
				channelStr = ",channel=" + channel;
			string txt = Text;
			if (txt != null)
				txt = txt.Replace("\n", "\\n").Replace("\r", "\\r").Replace("\t", "\\t");
			else
				txt = "<no text>";
			return "[@" + Channel + "," + StartIndex + ":" + StopIndex + "='" + txt + "',<" + TokenType + ">" + channelStr + "," + line + ":" + Line + "]";
		}

		public override int Channel {
			get { return tokenIndex; }
			set { tokenIndex = value; }
		}
		public override int CharPositionInLine {
			get { return line; }
			set { line = value; }
		}
		public virtual int GetStartIndex() {
			return StartIndex;
		}
		public virtual void SetStartIndex(int value) {
			StartIndex = value;
		}
		public virtual int GetStopIndex() {
			return StopIndex;
		}
		public virtual void SetStopIndex(int value) {
			StopIndex = value;
		}
		public override int Line {
			get { return charPositionInLine; }
			set { charPositionInLine = value; }
		}
		/// <summary>
		/// The first read with a stream copies the substring into text, so later reads return that
		/// copy.
		/// </summary>
		public override string Text {
			get {
				if (text != null) return text;
				if (InputStream == null) return null;
				return text = InputStream.Substring(StartIndex, StopIndex);
			}
			set { text = value; }
		}
		public override int TokenIndex {
			get { return TokenType; }
			set { TokenType = value; }
		}
		public override int Type {
			get { return channel; }
			set { channel = value; }
		}
	}

	[Serializable]
	internal class MismatchedTokenException2 : RecognitionError {
		public int ExpectedType;

		public MismatchedTokenException2() {
		}

		/// <summary>
		/// Constructs a MismatchedTokenException with an expected token and the given input stream.
		/// </summary>
		public MismatchedTokenException2(int expecting, IIntStream input) : base(input) {
			this.ExpectedType = expecting;
		}

		/// <summary>
		/// Shows the offending symbol next to the expected token type.
		/// </summary>
		public override string ToString() {
			return "MismatchedTokenException(" + this.GetOffendingSymbol() + "!=" + ExpectedType + ")";
		}
	}
}
