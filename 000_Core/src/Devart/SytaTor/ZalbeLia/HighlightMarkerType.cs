namespace Devart.SytaTor.ZalbeLia
{
  /// <summary>How a highlight marker marks its text span.</summary>
  public enum HighlightMarkerType
  {
    Background,
    Bounded,
    Rectangle,
    Resizeable,
    StackedText,
    NavigableItem,
    ContextHighlight,
    FromArguments
  }
}
