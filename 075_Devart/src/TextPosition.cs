/*
 * A line and column pair ordered by line first, then column, used to locate lexems and block
 * bounds. Comparison, equality and arithmetic are static helpers, and Zero is the default (0, 0).
 */
using System;

internal struct TextPosition : IComparable<TextPosition>
{
  public static TextPosition Zero;
  public int Line;
  public int Column;
  public TextPosition(int line, int column)
  {
    Line = line;
    Column = column;
  }
  static public bool LessThan(TextPosition p1, TextPosition p2)
  {
    return p1.Line < p2.Line || p1.Line == p2.Line && p1.Column < p2.Column;
  }
  static public bool GreaterThan(TextPosition p1, TextPosition p2)
  {
    return p1.Line > p2.Line || p1.Line == p2.Line && p1.Column > p2.Column;
  }
  static public bool Equal(TextPosition p1, TextPosition p2)
  {
    return p1.Line == p2.Line && p1.Column == p2.Column;
  }
  static public bool NotEqual(TextPosition p1, TextPosition p2)
  {
    return !(p1.Line == p2.Line && p1.Column == p2.Column);
  }
  public int CompareTo(TextPosition other)
  {
    if (LessThan(this, other))
      return -1;
    else
      if (GreaterThan(this, other))
      return 1;
    else
      return 0;
  }
  static public TextPosition Add(TextPosition p1, TextPosition p2)
  {
    return new TextPosition(p1.Line + p2.Line, p1.Column + p2.Column);
  }
  /// <summary>
  /// Subtracts line and column independently, with no carry between them: (5, 2) - (3, 7) is (2,
  /// -5).
  /// </summary>
  static public TextPosition Subtract(TextPosition p1, TextPosition p2)
  {
    return new TextPosition(p1.Line - p2.Line, p1.Column - p2.Column);
  }
  public override bool Equals(object obj)
  {
    return Equal(this, (TextPosition)obj);
  }
  public override int GetHashCode()
  {
    // Swapped coordinates collide: (1, 2) and (2, 1) share a hash, which Equals still tells apart.
    return Line.GetHashCode() ^ Column.GetHashCode();
  }
}
