using System.Drawing;

namespace VelneNo.Editor
{
  /// <summary>
  /// The spelling underline of an editor (LineStyle implements it) as the renderer draws it and
  /// LineStyle.CopyFrom copies it: whether misspelt words are underlined, and the wave's colour.
  /// </summary>
  internal interface LineStyleBase
  {
    bool Underlined();

    Color LineColor();
  }
}
