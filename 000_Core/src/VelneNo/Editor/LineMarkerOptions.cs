using System.Drawing;

namespace VelneNo.Editor
{
  /// <summary>
  /// The current-line marker's settings (EditorStyle implements them) as the renderer reads them
  /// and EditorStyle.CopyFrom copies them: where the marker shows (StyleFlags), the line's text
  /// and highlight colours, its frame (border) colour and the separator (shadow) colour.
  /// </summary>
  internal interface LineMarkerOptions
  {
    MarkerFlags StyleFlags { get; }

    Color TextColor { get; }

    Color HighlightColor { get; }

    Color BorderColor { get; }

    Color ShadowColor { get; }
  }
}
