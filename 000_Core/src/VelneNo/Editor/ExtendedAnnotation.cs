namespace VelneNo.Editor
{
  /// <summary>
  /// An annotation (a caret position) that also carries a name, a description and a category.
  /// TokenInfo implements it; TokenInfo.CopyPositionFrom and DocumentBinding read it.
  /// </summary>
  public interface ExtendedAnnotation : AnnotationBase
  {
    string Name();

    string Description();

    string Category();
  }
}
