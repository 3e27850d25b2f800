using System.Drawing;

namespace VelneNo.Editor
{
  /// <summary>A text range by its two ends (column X, line Y), as 077's outlining reads it.</summary>
  public interface IRange
  {
    Point StartPoint { get; }

    Point EndPoint { get; }
  }
}
