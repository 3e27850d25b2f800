using System;
using System.Drawing;

namespace VelneNo.Editor
{
  /// <summary>
  /// A line/text style as the renderer and the gutter read it (StyleColorEditor implements it;
  /// StyleCollection.FindStyle hands it out): name, fore (primary), back (secondary) and border
  /// (tertiary) colours, level (the style's gutter image index, -1 for none) and its decoration
  /// flags (Bordered draws the tertiary colour as a frame).
  /// </summary>
  public interface BorderedDecoration
  {
    string GetText();

    Color GetPrimaryColor();

    Color GetSecondaryColor();

    Color GetTertiaryColor();

    int GetLevel();

    DecorationFlags GetStyle();
  }
}
