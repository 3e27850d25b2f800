namespace Devart.Shell
{
  /// <summary>
  /// How the code editor shows a text marker: as a bookmark, as a wave line under the text
  /// (errors, warnings, spelling), or as a line style over the span (every other kind).
  /// </summary>
  public enum VelneNoMarkerType
  {
    LineStyle,
    Bookmark,
    WaveLine
  }
}
