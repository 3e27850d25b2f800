using System.Drawing;

namespace VelneNo.Editor
{
  /// <summary>
  /// An annotation's position as its callers reach it through methods: Line()/aq() the line,
  /// Column()/ar() the column, Offset()/as() the offset (the value a grid looks cells up by),
  /// AsPoint() the position as a point.
  /// </summary>
  public interface AnnotationAccess
  {
    int Line();

    int aq();

    int Column();

    int ar();

    int Offset();

    int @as();

    Point AsPoint();
  }
}
