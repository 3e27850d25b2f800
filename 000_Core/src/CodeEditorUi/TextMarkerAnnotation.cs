using Devart.Shell;

namespace CodeEditorUi
{
  /// <summary>
  /// Scroll-bar marks of the warning text markers (the executed documents' warnings), beside the
  /// error visuals under the same "ShowErrorsAndWarnings" option; the colour comes from the
  /// "Warning" font-colour entry.
  /// </summary>
  internal class TextMarkerAnnotation : ErrorScrollBarBase
  {
    private readonly AnnotationCategory markerKind = AnnotationCategory.Warning;

    public override AnnotationCategory GetMarkerKind()
    {
      return markerKind;
    }

    public override TextMarkerType MarkerType
    {
      get { return TextMarkerType.Warning; }
    }

    protected override string GetColorKey()
    {
      return "Warning";
    }
  }
}
