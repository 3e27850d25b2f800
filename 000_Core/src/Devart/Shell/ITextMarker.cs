namespace Devart.Shell
{
  /// <summary>
  /// A marked range of an editor's text: an error underline, a breakpoint, a highlighted match.
  /// The editor's marker collection creates it and moves its span as the text changes.
  /// </summary>
  public interface ITextMarker
  {
    /// <summary>The order in which markers over the same text are drawn; higher draws over lower.</summary>
    int Priority { get; }

    TextMarkerType MarkerType { get; set; }

    TextSpan TextSpan { get; set; }

    string ToolTip { get; set; }

    /// <summary>Asks the owning collection to remove the marker.</summary>
    void Delete();
  }
}
