using System.Collections.Generic;

namespace Devart.Shell
{
  /// <summary>Orders text spans by their start, then by their end (positions ordered by line, then column).</summary>
  public class TextSpanComparer : IComparer<TextSpan>
  {
    public int Compare(TextSpan x, TextSpan y)
    {
      if (ReferenceEquals(x, y))
        return 0;
      if (x == null)
        return -1;
      if (y == null)
        return 1;
      int result = PointComparer.ComparePoints(x.Start, y.Start);
      return result != 0 ? result : PointComparer.ComparePoints(x.End, y.End);
    }
  }
}
