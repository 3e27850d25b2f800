using System.Drawing;

namespace VelneNo.Editor
{
  /// <summary>
  /// A position kept in one of the editor's cell grids (carets, markers, selection-layer items;
  /// CaretPosition implements it): its line, column and offset, and the position as a point
  /// (column as X, line as Y). The grids and marker lists call the same state through the
  /// accessor methods of <see cref="AnnotationAccess"/>.
  /// </summary>
  public interface AnnotationBase : AnnotationAccess
  {
    int Line { get; }

    int Column { get; }

    int Offset { get; }

    Point AsPoint { get; }
  }
}
