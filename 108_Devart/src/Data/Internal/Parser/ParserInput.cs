/*
 * StreamRangeToken is a token whose text spans lines Line..LastLine of an ILineSource. It starts
 * at StartIndex in the first line and ends before StopIndex in the last line, and it builds and
 * caches its text on first request. TextRange pairs two TextPosition values and offers ordering
 * checks, overlap tests and shifted copies. TextPosition is a mutable line/column struct, so each
 * copy changes independently.
 */
using Devart.Data.Internal.Parser;

namespace Devart.Data.Internal.Parser
{
  internal class StreamRangeToken : Antlr.Runtime.StandardToken
  {
    public int LastLine;
    public bool IsComplete;
    public int StartColumn;

    public int StopColumn;
    public ILineSource Source;

    /// <summary>
    /// Passes a null ICharStream to the base, so the text always comes from Source through getText.
    /// LastLine equals Line, making this a single-line token.
    /// </summary>
    public StreamRangeToken(ILineSource input, int type, int line, int start, int stop) : base(null, type, 0, start, stop)
    {
      this.Source = input;
      base.Line = line;
      LastLine = line;
    }

    public StreamRangeToken(ILineSource input, int tokenType, int firstLine, int lastLine, int start, int stop) :
      base(null, tokenType, 0, start, stop)
    {
      this.Source = input;
      base.Line = firstLine;
      LastLine = lastLine;
    }

    public override string GetText()
    {
      if (Text != null)
        return Text;
      return getText();
    }

    public TextRange GetRange()
    {
      return new TextRange(this.StartIndex, base.Line, this.StopIndex, LastLine);
    }

    private string getText()
    {
      Text = string.Empty;
      for (int sym = base.Line; sym <= LastLine; sym++)
      {
        string sourceText = Source.a(sym);
        int left = (sym == base.Line) ? GetStartIndex() : 0;
        int length = (sym == LastLine) ? GetStopIndex() - left : sourceText.Length - left;
        Text = Text + sourceText.Substring(left, length) + ((sym < LastLine) ? Source.c(sym) : "");
      }
      return Text;
    }
  };

  internal class TextRange
  {
    private TextPosition start;

    private TextPosition stop;

    /// <summary>
    /// Returns the raw negative difference when the position is before the start, or 0 when it
    /// equals the start. It returns 1 at or after the stop and 0 strictly inside, so the stop is
    /// exclusive here. Example: with start column 5 and stop column 10, column 3 gives -2, column 7
    /// gives 0 and column 10 gives 1.
    /// </summary>
    public int ClassifyPosition(TextPosition position)
    {
      int cmp = Compare(position, StartPosition());
      if (cmp <= 0)
        return cmp;
      cmp = Compare(position, StopPosition());
      if (cmp >= 0)
        return 1;
      return 0;
    }

    public TextRange(TextPosition startPosition, TextPosition endPosition)
    {
      start = startPosition;
      stop = endPosition;
    }

    public TextRange(int lineStart, int colStart, int lineEnd, int colEnd) :
      this(new TextPosition(lineStart, colStart), new TextPosition(lineEnd, colEnd))
    {
    }

    public TextRange()
    {
    }

    /// <summary>
    /// The setters below change the stored stop or start field in place, because they call through
    /// the field rather than through a returned copy.
    /// </summary>
    public int StopColumn()
    {
      return stop.Column();
    }

    public void SetStopColumn(int value)
    {
      stop.SetColumn(value);
    }

    public bool IsEmpty()
    {
      return TextPosition.AreEqual(start, stop);
    }

    public TextPosition StopPosition()
    {
      return stop;
    }

    public void SetStopPosition(TextPosition value)
    {
      stop = value;
    }

    public int StartLine()
    {
      return start.Line();
    }

    public void SetStartLine(int value)
    {
      start.SetLine(value);
    }

    public int StopLine()
    {
      return stop.Line();
    }

    public void SetStopLine(int value)
    {
      stop.SetLine(value);
    }

    /// <summary>
    /// Returns a copy of the struct, so calling SetLine or SetColumn on the result leaves the range
    /// unchanged. Use SetStartLine or SetStartColumn instead.
    /// </summary>
    public TextPosition StartPosition()
    {
      return start;
    }

    public void SetStartPosition(TextPosition value)
    {
      start = value;
    }

    public int StartColumn()
    {
      return start.Column();
    }

    public void SetStartColumn(int value)
    {
      start.SetColumn(value);
    }

    /// <summary>
    /// Returns the signed distance before the start, the signed distance past the stop, or 0 when
    /// the position lies between them. Unlike ClassifyPosition, a position equal to the stop counts
    /// as inside. Example: with start column 4 and stop column 9 on one line, column 2 gives -2,
    /// column 9 gives 0 and column 11 gives 2.
    /// </summary>
    public int ComparePosition(TextPosition position)
    {
      int hor = position.Column() - start.Column();
      if (hor < 0)
        return hor;
      if (hor == 0)
        hor = position.Line() - start.Line();
      if (hor < 0)
        return hor;
      int end = position.Column() - stop.Column();
      if (end > 0)
        return end;
      if (end == 0)
        end = position.Line() - stop.Line();
      if (end > 0)
        return end;
      return 0;
    }

    /// <summary>
    /// The new range gets its own copies of the two structs, so shifting other.stop leaves this
    /// range's stop unchanged.
    /// </summary>
    public TextRange ExtendStop(int line, int column)
    {
      TextRange other = new TextRange(start, stop);
      other.stop.Shift(line, column);
      return other;
    }

    public TextRange WithStopOf(TextRange anotherRange)
    {
      return new TextRange(start, anotherRange.stop);
    }

    public TextRange Offset(int line, int column)
    {
      TextRange other = new TextRange(start, stop);
      other.start.Shift(line, column);
      other.stop.Shift(line, column);
      return other;
    }

    /// <summary>
    /// True when either endpoint of one range falls inside the other, as judged by ComparePosition,
    /// so touching endpoints count as overlap.
    /// </summary>
    public bool Overlaps(TextRange anotherRange)
    {
      if (ComparePosition(anotherRange.StartPosition()) != 0
        && ComparePosition(anotherRange.StopPosition()) != 0
        && anotherRange.ComparePosition(StartPosition()) != 0)
        return anotherRange.ComparePosition(StopPosition()) == 0;
      return true;
    }

    /// <summary>
    /// A column difference decides the order first, and the line difference decides it only when
    /// the columns match.
    /// </summary>
    private static int Compare(TextPosition a, TextPosition b)
    {
      if (a.Column() != b.Column())
        return a.Column() - b.Column();
      return a.Line() - b.Line();
    }
  }

  internal struct TextPosition
  {
    private int lineNumber;
    private int columnNumber;

    public static readonly TextPosition Empty = default(TextPosition);

    public TextPosition(int lineNumber, int columnNumber)
    {
      this.lineNumber = lineNumber;
      this.columnNumber = columnNumber;
    }

    public int Line()
    {
      return lineNumber;
    }

    public void SetLine(int value)
    {
      lineNumber = value;
    }

    public int Column()
    {
      return columnNumber;
    }

    public void SetColumn(int value)
    {
      columnNumber = value;
    }

    /// <summary>
    /// Adds the other position's line and column as deltas to this copy.
    /// </summary>
    public void Add(TextPosition src)
    {
      this.Shift(src.Line(), src.Column());
    }

    public void Shift(int rowDelta, int colDelta)
    {
      this.SetLine(this.Line() + rowDelta);
      this.SetColumn(this.Column() + colDelta);
    }

    public static bool AreEqual(TextPosition a, TextPosition b)
    {
      return a.Line() == b.Line() && a.Column() == b.Column();
    }

    public static bool AreNotEqual(TextPosition a, TextPosition b)
    {
      return !AreEqual(a, b);
    }

    public override bool Equals(object obj)
    {
      if (!(obj is TextPosition))
        return false;
      TextPosition other = (TextPosition)obj;
      return other.Line() == this.Line() && other.Column() == this.Column();
    }

    /// <summary>
    /// XOR of line and column. Positions such as (1,2) and (2,1) share a hash but stay unequal
    /// under Equals.
    /// </summary>
    public override int GetHashCode()
    {
      return lineNumber ^ columnNumber;
    }
  }
}
