using System.Drawing;

namespace Devart.Shell
{
  /// <summary>
  /// A range of editor text from a start point to an end point, each a (column, line) point: X is
  /// the column and Y the line. The end stands after the last character of the range. A span is
  /// mutable, so a marker or search result that holds one can move it as the text changes; Shift
  /// and Move give moved copies instead.
  /// </summary>
  public class TextSpan
  {
    /// <summary>
    /// What Contains and GetIntersect answer: the point stands before the span, inside it or after
    /// it.
    /// </summary>
    public static class RelativePosition
    {
      public const int Before = -1;

      public const int Inside = 0;

      public const int After = 1;
    }

    private Point start;
    private Point end;

    public TextSpan()
    {
    }

    public TextSpan(Point start, Point end)
    {
      this.start = start;
      this.end = end;
    }

    public TextSpan(int left, int top, int right, int bottom)
      : this(new Point(left, top), new Point(right, bottom))
    {
    }

    /// <summary>A new span at (0, 0) with no length; each read gives a new one, as spans are mutable.</summary>
    public static TextSpan Empty
    {
      get { return new TextSpan(); }
    }

    public Point Start
    {
      get { return start; }
      set { start = value; }
    }

    public Point End
    {
      get { return end; }
      set { end = value; }
    }

    /// <summary>The start column.</summary>
    public int Left
    {
      get { return start.X; }
      set { start.X = value; }
    }

    /// <summary>The start line.</summary>
    public int Top
    {
      get { return start.Y; }
      set { start.Y = value; }
    }

    /// <summary>The end column.</summary>
    public int Right
    {
      get { return end.X; }
      set { end.X = value; }
    }

    /// <summary>The end line.</summary>
    public int Bottom
    {
      get { return end.Y; }
      set { end.Y = value; }
    }

    /// <summary>The columns and lines from the start to the end; a span on one line has height 0.</summary>
    public Size Size
    {
      get { return new Size(end.X - start.X, end.Y - start.Y); }
    }

    /// <summary>True when the span has no length: its end is its start.</summary>
    public bool IsEmpty
    {
      get { return start == end; }
    }

    /// <summary>The span whose start is the rectangle's location and whose end is its right-bottom corner.</summary>
    public static TextSpan FromRectangle(Rectangle rect)
    {
      return new TextSpan(rect.Left, rect.Top, rect.Right, rect.Bottom);
    }

    /// <summary>The rectangle from the start (its location) to the end (its right-bottom corner).</summary>
    public Rectangle ToRect()
    {
      return new Rectangle(start.X, start.Y, end.X - start.X, end.Y - start.Y);
    }

    /// <summary>
    /// Where the point stands: RelativePosition.Before (-1) before the start, After (1) past the
    /// end, else Inside (0). Both the start and the end count as inside, so a caret just after the
    /// last character is still on the span.
    /// </summary>
    public int Contains(Point point)
    {
      if (Compare(point, start) < 0)
        return RelativePosition.Before;
      if (Compare(point, end) > 0)
        return RelativePosition.After;
      return RelativePosition.Inside;
    }

    /// <summary>
    /// As Contains, but the end is outside: a point at the end, where the next text begins,
    /// answers After (1).
    /// </summary>
    public int GetIntersect(Point point)
    {
      if (Compare(point, start) < 0)
        return RelativePosition.Before;
      int toEnd = Compare(point, end);
      if (toEnd > 0 || (toEnd == 0 && start != end))
        return RelativePosition.After;
      return RelativePosition.Inside;
    }

    /// <summary>
    /// True when the two spans share text. With inclusive, spans that only touch (one's end is the
    /// other's start) count too.
    /// </summary>
    public bool IntersectWith(TextSpan span, bool inclusive)
    {
      if (span == null)
        return false;
      if (inclusive)
        return Compare(span.start, end) <= 0 && Compare(start, span.end) <= 0;
      return Compare(span.start, end) < 0 && Compare(start, span.end) < 0;
    }

    /// <summary>A copy moved by dx columns and dy lines, start and end alike.</summary>
    public TextSpan Shift(int dx, int dy)
    {
      return new TextSpan(start.X + dx, start.Y + dy, end.X + dx, end.Y + dy);
    }

    /// <summary>The same as Shift.</summary>
    public TextSpan Move(int dx, int dy)
    {
      return Shift(dx, dy);
    }

    /// <summary>Moves this span's end by dx columns and dy lines, and answers this span.</summary>
    public TextSpan Increase(int dx, int dy)
    {
      end.Offset(dx, dy);
      return this;
    }

    public override bool Equals(object obj)
    {
      TextSpan span = obj as TextSpan;
      return span != null && span.start == start && span.end == end;
    }

    public override int GetHashCode()
    {
      return start.GetHashCode() ^ (end.GetHashCode() * 397);
    }

    public override string ToString()
    {
      return string.Format("({0},{1})-({2},{3})", start.Y, start.X, end.Y, end.X);
    }

    /// <summary>Orders points by line, then by column.</summary>
    private static int Compare(Point a, Point b)
    {
      if (a.Y != b.Y)
        return a.Y < b.Y ? -1 : 1;
      if (a.X != b.X)
        return a.X < b.X ? -1 : 1;
      return 0;
    }
  }
}
