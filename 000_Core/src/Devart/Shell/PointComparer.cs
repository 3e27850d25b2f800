using System.Collections.Generic;
using System.Drawing;

namespace Devart.Shell
{
  /// <summary>
  /// Orders text positions as they stand in a text: by line (Y), then by column (X).
  /// </summary>
  public class PointComparer : IComparer<Point>
  {
    public int Compare(Point x, Point y)
    {
      return x.Y != y.Y ? x.Y.CompareTo(y.Y) : x.X.CompareTo(y.X);
    }
  }
}
