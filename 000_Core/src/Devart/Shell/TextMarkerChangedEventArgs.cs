namespace Devart.Shell
{
  /// <summary>A text marker moved: the marker, now at its new span, and the span it had before.</summary>
  public class TextMarkerChangedEventArgs : TextMarkerEventArgs
  {
    private readonly TextSpan previousTextSpan;

    public TextMarkerChangedEventArgs(ITextMarker textMarker, TextSpan previousTextSpan)
      : base(textMarker)
    {
      this.previousTextSpan = previousTextSpan;
    }

    public TextSpan PreviousTextSpan
    {
      get { return previousTextSpan; }
    }
  }
}
