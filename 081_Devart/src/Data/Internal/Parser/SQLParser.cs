/*
 * Tokens and text coordinates for a parser built on an ANTLR-style runtime. SpanToken takes its
 * text from a LineSource rather than a character stream. It covers the stretch from a start line
 * and column to an end line and column, joining every line it crosses, and its Span property turns
 * those coordinates into a TextRange. TextRange holds two TextPosition values ordered by line,
 * then column, and answers containment, ordering and overlap questions. Because TextPosition is a
 * mutable struct, the TextRange methods that return a new range change copies and leave the
 * receiver as it was. The Antlr.Runtime types supply the token base classes, shared token
 * constants and a mismatched-token message.
 */
namespace Devart.Data.Internal.Parser
{
    using System;

    /// <summary>
    /// The base constructor always gets a null input stream, so the inherited Text getter could
    /// never read anything; the override below builds the text from Source instead.
    /// </summary>
    internal class SpanToken : Antlr.Runtime.InputToken
    {
        /// <summary>
        /// Last line of the token, while LineNumber holds the first; both constructors and
        /// BuildText use it as a line number, not a character index.
        /// </summary>
        public int EndIndex;
        public bool SpanClosed;
        public int StartColumn;
        public int EndColumn;
        public LineSource Source;
        /// <summary>
        /// Single-line token: the first and last line are the same, and start and stop are columns
        /// within that line.
        /// </summary>
        public SpanToken(LineSource source, int type, int line, int start, int stop) : base(null, type, 0, start, stop)
        {
            this.Source = source;
            base.LineNumber = line;
            EndIndex = line;
        }

        /// <summary>
        /// Token that may cross lines: start is a column on startLine and stop is a column on
        /// endLine.
        /// </summary>
        public SpanToken(LineSource source, int type, int startLine, int endLine, int start, int stop) : base(null, type, 0, start, stop)
        {
            this.Source = source;
            base.LineNumber = startLine;
            EndIndex = endLine;
        }
        /// <summary>
        /// Returns the cached TextValue once it is set; otherwise it builds the text on first read.
        /// </summary>
        public override string Text
        {
            get
            {
                if ((object)this.TextValue != null)
                {
                    return this.TextValue;
                }
                return this.BuildText();
            }
        }
        public TextRange Span
        {
            get
            {
                return new TextRange(this.StartOffset, base.LineNumber, this.StopOffset, EndIndex);
            }
        }
        private string BuildText()
        {
            // Starts from empty so the loop can append; the result stays in TextValue, so later
            // reads of Text skip this rebuild.
            this.TextValue = string.Empty;
            for (int line = base.LineNumber; line <= EndIndex; line++)
            {
                string lineText = this.Source.a(line);
                int offset = ((line == base.LineNumber) ? this.StartIndex : 0);
                int length = ((line == EndIndex) ? (this.StopIndex - offset) : (lineText.Length - offset));
                this.TextValue = this.TextValue + lineText.Substring(offset, length) + ((line < EndIndex) ? this.Source.c(line) : string.Empty);
            }
            return this.TextValue;
        }
    }
}
namespace Devart.Data.Internal.Parser
{
    using System;

    internal class TextRange
    {
        private TextPosition start;
        private TextPosition end;

        /// <summary>
        /// Counts the start as inside and the end as outside. It returns the raw negative distance
        /// before Start, 0 from Start up to just before End, and 1 at End or later. For (2,1)-(5,1)
        /// in (column,line) order, position (2,1) gives 0, (5,1) gives 1 and (0,1) gives -2.
        /// </summary>
        public int Contains(TextPosition position)
        {
            int result = Compare(position, this.Start);
            if (result <= 0)
            {
                return result;
            }
            result = Compare(position, this.End);
            if (result >= 0)
            {
                return 1;
            }
            return 0;
        }

        public TextRange(TextPosition start, TextPosition end)
        {
            this.start = start;
            this.end = end;
        }

        /// <summary>
        /// Arguments go column first, then line, matching the TextPosition constructor.
        /// </summary>
        public TextRange(int startColumn, int startLine, int endColumn, int endLine) : this(new TextPosition(startColumn, startLine), new TextPosition(endColumn, endLine))
        {
        }

        public TextRange()
        {
        }
        /// <summary>
        /// start and end are fields, so these setters change the stored positions in place; going
        /// through the Start or End properties would change only a returned copy.
        /// </summary>
        public int EndLine
        {
            get
            {
                return end.Line;
            }
            set
            {
                end.Line = value;
            }
        }
        /// <summary>
        /// Both column and line must match; a range whose ends differ only by line is not empty.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                return TextPosition.AreEqual(start, end);
            }
        }
        public TextPosition End
        {
            get
            {
                return end;
            }
            set
            {
                end = value;
            }
        }
        public int StartColumn
        {
            get
            {
                return start.Column;
            }
            set
            {
                start.Column = value;
            }
        }
        public int EndColumn
        {
            get
            {
                return end.Column;
            }
            set
            {
                end.Column = value;
            }
        }
        public TextPosition Start
        {
            get
            {
                return start;
            }
            set
            {
                start = value;
            }
        }
        public int StartLine
        {
            get
            {
                return start.Line;
            }
            set
            {
                start.Line = value;
            }
        }
        /// <summary>
        /// Unlike Contains, this counts both ends as inside. When the position is before Start it
        /// returns the negative difference from Start: the line difference, or the column
        /// difference on the same line. After End it returns the positive difference from End, and
        /// 0 otherwise. For (2,1)-(5,1), position (5,1) gives 0, (7,1) gives 2 and (4,0) gives -1.
        /// </summary>
        public int CompareTo(TextPosition position)
        {
            int before = position.Line - start.Line;
            if (before < 0)
            {
                return before;
            }
            // Only on Start's own line does the column decide; a later line leaves before
            // positive, so the column check is skipped.
            if (before == 0)
            {
                before = position.Column - start.Column;
            }
            if (before < 0)
            {
                return before;
            }
            int after = position.Line - end.Line;
            if (after > 0)
            {
                return after;
            }
            if (after == 0)
            {
                after = position.Column - end.Column;
            }
            if (after > 0)
            {
                return after;
            }
            return 0;
        }
        /// <summary>
        /// The new TextRange gets copies of both struct values, so offsetting range.end moves only
        /// the new range's end. Columns and lines are added separately: end (5,1) extended by 2
        /// columns and 1 line becomes (7,2).
        /// </summary>
        public TextRange ExtendEnd(int columns, int lines)
        {
            TextRange range = new TextRange(start, end);
            range.end.Offset(columns, lines);
            return range;
        }
        public TextRange WithEnd(TextRange other)
        {
            return new TextRange(start, other.end);
        }
        /// <summary>
        /// Shifts both ends by the same amounts on a copy; this range is unchanged.
        /// </summary>
        public TextRange Offset(int columns, int lines)
        {
            TextRange range = new TextRange(start, end);
            range.start.Offset(columns, lines);
            range.end.Offset(columns, lines);
            return range;
        }
        /// <summary>
        /// True when either range has an endpoint inside the other under CompareTo's inclusive
        /// rule. Ranges that only touch at a shared position count as overlapping, and a range
        /// nested inside the other is caught by the checks on the inner range's endpoints.
        /// </summary>
        public bool Overlaps(TextRange other)
        {
            if (((this.CompareTo(other.Start) != 0) && (this.CompareTo(other.End) != 0)) && (other.CompareTo(this.Start) != 0))
            {
                return (other.CompareTo(this.End) == 0);
            }
            return true;
        }
        /// <summary>
        /// Orders by line, then column, and returns the difference itself rather than -1, 0 or 1;
        /// Contains passes that difference on for positions before the start.
        /// </summary>
        private static int Compare(TextPosition first, TextPosition second)
        {
            if (first.Line != second.Line)
            {
                return (first.Line - second.Line);
            }
            return (first.Column - second.Column);
        }
    }
}
namespace Devart.Data.Internal.Parser
{
    using System;

    /// <summary>
    /// Mutable value type: assigning or passing it makes a copy, so changes made through a copy
    /// never reach the original.
    /// </summary>
    internal struct TextPosition
    {
        private int column;
        private int line;
        public static readonly TextPosition Empty;
        static TextPosition()
        {
            Empty = new TextPosition();
        }
        public TextPosition(int column, int line)
        {
            this.column = column;
            this.line = line;
        }
        public int Column
        {
            get
            {
                return column;
            }
            set
            {
                column = value;
            }
        }
        public int Line
        {
            get
            {
                return line;
            }
            set
            {
                line = value;
            }
        }
        public void CopyFrom(TextPosition other)
        {
            this.Column = other.Column;
            this.Line = other.Line;
        }
        /// <summary>
        /// Changes this value in place; called on a field it alters the stored position, called on
        /// a property result it alters only a temporary copy.
        /// </summary>
        public void Offset(int columns, int lines)
        {
            this.Column = this.Column + columns;
            this.Line = this.Line + lines;
        }
        public static bool AreEqual(TextPosition first, TextPosition second)
        {
            if (first.Column == second.Column)
            {
                return (first.Line == second.Line);
            }
            return false;
        }
        public static bool AreNotEqual(TextPosition first, TextPosition second)
        {
            return !AreEqual(first, second);
        }
        public override bool Equals(object obj)
        {
            if (!(obj is TextPosition))
            {
                return false;
            }
            TextPosition other = (TextPosition)obj;
            if (other.Column == this.Column)
            {
                return (other.Line == this.Line);
            }
            return false;
        }
        /// <summary>
        /// Swapped pairs such as (1,2) and (2,1) share a hash code, and Equals still tells them
        /// apart.
        /// </summary>
        public override int GetHashCode()
        {
            return (column ^ line);
        }
    }
}
namespace Antlr.Runtime
{
    using System;

    /// <summary>
    /// Carries the token type that was expected; ToString gives MismatchedTokenException(X!=5) for
    /// ExpectedType 5, where X is the result of j().
    /// </summary>
    [Serializable]
    internal class MismatchedTokenException2 : c
    {
        public int ExpectedType;
        public MismatchedTokenException2()
        {
        }
        public MismatchedTokenException2(int expectedType, f input) : base(input)
        {
            this.ExpectedType = expectedType;
        }
        public override string ToString()
        {
            object[] parts = new object[5];
            parts[0] = "MismatchedTokenException(";
            parts[1] = this.j();
            parts[2] = "!=";
            parts[3] = this.ExpectedType;
            parts[4] = ")";
            return string.Concat(parts);
        }
    }
}
namespace Antlr.Runtime
{
    using System;

    /// <summary>
    /// Token whose text is either given directly or read lazily from InputStream between
    /// StartOffset and StopOffset. Each constructor first sets CharPosition and IndexValue to -1
    /// and the channel to 0, then fills in what it is given.
    /// </summary>
    [Serializable]
    internal class InputToken : TokenBase
    {
        protected internal int ChannelNumber;
        protected internal int CharPosition;
        protected internal int IndexValue;
        /// <summary>
        /// Not serialized, so after deserialization a token has no stream, and its Text is null
        /// unless TextValue was already filled.
        /// </summary>
        [NonSerialized]
        protected internal l InputStream;
        protected internal int LineNumber;
        protected internal int StartOffset;
        protected internal int StopOffset;
        protected internal string TextValue;
        protected internal int TokenKind;
        /// <summary>
        /// Copies text, type, line, index, position and channel from the other token; the offsets
        /// stay 0 and the stream stays null.
        /// </summary>
        public InputToken(g token)
        {
            CharPosition = -1;
            ChannelNumber = 0;
            IndexValue = -1;
            this.TextValue = token.bgp();
            this.TokenKind = token.bgt();
            this.LineNumber = token.bgn();
            IndexValue = token.bgr();
            CharPosition = token.bgl();
            ChannelNumber = token.bgj();
        }
        public InputToken(int type)
        {
            CharPosition = -1;
            ChannelNumber = 0;
            IndexValue = -1;
            this.TokenKind = type;
        }
        public InputToken(int type, string text)
        {
            CharPosition = -1;
            ChannelNumber = 0;
            IndexValue = -1;
            this.TokenKind = type;
            ChannelNumber = 0;
            this.TextValue = text;
        }
        /// <summary>
        /// SpanToken passes a null stream here and uses start and stop as columns.
        /// </summary>
        public InputToken(l input, int type, int channel, int start, int stop)
        {
            CharPosition = -1;
            ChannelNumber = 0;
            IndexValue = -1;
            InputStream = input;
            this.TokenKind = type;
            ChannelNumber = channel;
            this.StartOffset = start;
            this.StopOffset = stop;
        }
        public override string ToString()
        {
            string channelText = string.Empty;
            if (ChannelNumber > 0)
            {
                channelText = string.Concat(new object[] { ",channel=", ChannelNumber });
            }
            string text = this.Text;
            if ((object)text != null)
            {
                // Line breaks and tabs are replaced with escaped text so the token prints on a
                // single line.
                text = text.Replace("\n", @"\\n").Replace("\r", @"\\r").Replace("\t", @"\\t");
            }
            else
            {
                text = "<no text>";
            }
            object[] parts = new object[17];
            parts[0] = "[@";
            parts[1] = this.TokenIndex;
            parts[2] = ",";
            parts[3] = this.StartOffset;
            parts[4] = ":";
            parts[5] = this.StopOffset;
            parts[6] = "='";
            parts[7] = text;
            parts[8] = "',<";
            parts[9] = this.TokenKind;
            parts[10] = ">";
            parts[11] = channelText;
            parts[12] = ",";
            parts[13] = this.LineNumber;
            parts[14] = ":";
            parts[15] = this.CharPositionInLine;
            parts[16] = "]";
            return string.Concat(parts);
        }
        public override int Channel
        {
            get
            {
                return ChannelNumber;
            }
            set
            {
                ChannelNumber = value;
            }
        }
        public override int CharPositionInLine
        {
            get
            {
                return CharPosition;
            }
            set
            {
                CharPosition = value;
            }
        }
        public override int Line
        {
            get
            {
                return this.LineNumber;
            }
            set
            {
                this.LineNumber = value;
            }
        }
        public virtual int StartIndex
        {
            get
            {
                return this.StartOffset;
            }
            set
            {
                this.StartOffset = value;
            }
        }
        public virtual int StopIndex
        {
            get
            {
                return this.StopOffset;
            }
            set
            {
                this.StopOffset = value;
            }
        }
        /// <summary>
        /// Reads from InputStream once and caches the result; with no cached text and no stream it
        /// returns null, which ToString shows as &lt;no text&gt;.
        /// </summary>
        public override string Text
        {
            get
            {
                if ((object)this.TextValue == null)
                {
                    if (InputStream == null)
                    {
                        return null;
                    }
                    this.TextValue = InputStream.bgw(this.StartOffset, this.StopOffset);
                }
                return this.TextValue;
            }
            set
            {
                this.TextValue = value;
            }
        }
        public override int TokenIndex
        {
            get
            {
                return IndexValue;
            }
            set
            {
                IndexValue = value;
            }
        }
        public override int Type
        {
            get
            {
                return this.TokenKind;
            }
            set
            {
                this.TokenKind = value;
            }
        }
    }
}
namespace Antlr.Runtime
{
    using System;

    /// <summary>
    /// Types 0 to 3 are taken by the constants below, so usable token types start at
    /// MinimumTokenType, which is 4.
    /// </summary>
    [Serializable]
    internal abstract class TokenBase : g
    {
        public const int InvalidTokenType = 0;
        public const int DownTokenType = 2;
        public const int EndOfRuleTokenType = 1;
        public const int HiddenChannel = 99;
        public const int DefaultChannel = 0;
        public const int UpTokenType = 3;

        public abstract int Channel { get; set; }
        public abstract int CharPositionInLine { get; set; }
        public abstract int Line { get; set; }

        /// <summary>
        /// The default text is null and assignments are dropped; InputToken overrides both the
        /// getter and the setter.
        /// </summary>
        public virtual string Text
        {
            get
            {
                return null;
            }
            set
            {
            }
        }
        public abstract int TokenIndex { get; set; }
        public abstract int Type { get; set; }

        /// <summary>
        /// Static fields are initialized in textual order, so EndOfFile is already -1 when
        /// EndOfFileToken is built; declared after it, that token would get type 0.
        /// </summary>
        public static readonly int EndOfFile = -1;
        public static readonly TokenBase EndOfFileToken = new InputToken(EndOfFile);
        /// <summary>
        /// InvalidToken and EmptyToken are separate instances even though both have type 0, so a
        /// reference comparison tells them apart.
        /// </summary>
        public static readonly TokenBase InvalidToken = new InputToken(0);
        public static readonly int MinimumTokenType = 4;
        public static readonly TokenBase EmptyToken = new InputToken(0);
    }
}
