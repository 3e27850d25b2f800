namespace VelneNo.Editor
{
  /// <summary>
  /// The gutter's reading of markers: a bookmark's image is its number (the id it carries as
  /// Offset; int.MaxValue for an unnumbered one), a line-style cell's style is its link index.
  /// </summary>
  internal static class AnnotationExtensions
  {
    public static int ImageIndex(this AnnotationBase annotation)
    {
      return ((AnnotationAccess)annotation).Offset();
    }

    public static int StyleIndex(this LinkedSegment segment)
    {
      return segment.LinkIndex;
    }
  }
}
