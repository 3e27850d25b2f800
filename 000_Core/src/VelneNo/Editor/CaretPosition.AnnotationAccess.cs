using System.Drawing;

namespace VelneNo.Editor
{
  /// <summary>
  /// CaretPosition's accessor methods (AnnotationAccess): each reads the property of the same
  /// state.
  /// </summary>
  internal partial class CaretPosition
  {
    int AnnotationAccess.Line()
    {
      return this.Line;
    }

    int AnnotationAccess.aq()
    {
      return this.Line;
    }

    int AnnotationAccess.Column()
    {
      return this.Column;
    }

    int AnnotationAccess.ar()
    {
      return this.Column;
    }

    int AnnotationAccess.Offset()
    {
      return this.Offset;
    }

    int AnnotationAccess.@as()
    {
      return this.Offset;
    }

    Point AnnotationAccess.AsPoint()
    {
      return this.AsPoint;
    }
  }
}
