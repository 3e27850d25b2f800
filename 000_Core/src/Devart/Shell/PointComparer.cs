using System.Collections.Generic;
using System.Drawing;

namespace Devart.Shell
{
  /// <summary>Orders text positions (X the column, Y the line): by line, then by column.</summary>
  public class PointComparer : IComparer<Point>
  {
    /// <summary>Less than zero when <paramref name="a"/> comes before <paramref name="b"/>, zero when they are the same, greater than zero after.</summary>
    public static int ComparePoints(Point a, Point b)
    {
      if (a.Y != b.Y)
        return a.Y < b.Y ? -1 : 1;
      return a.X.CompareTo(b.X);
    }

    public int Compare(Point x, Point y)
    {
      return ComparePoints(x, y);
    }
  }
}
