using System.Drawing;

namespace Devart.SytaTor
{
  /// <summary>The text position that stands for none (-1, -1).</summary>
  public static class PointExtensions
  {
    public static readonly Point InvalidPoint = new Point(-1, -1);

    public static bool IsInvalidPoint(this Point point)
    {
      return point == InvalidPoint;
    }
  }
}
