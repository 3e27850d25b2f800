using System.Drawing;

namespace VelneNo.Editor
{
  /// <summary>
  /// The matched-brackets style of an editor (TextStyleModel implements it) as the renderer draws
  /// it and TextStyleModel.CopyFrom copies it: colours, font style, the bracket characters, the
  /// bracket mode, and whether the brackets are framed (IsHighlighted) rather than coloured.
  /// </summary>
  internal interface TextStyleBase
  {
    Color ForeColor();

    Color BackColor();

    FontStyle FontStyle();

    char[] Text();

    char[] Placeholder();

    PenStyle FillStyle();

    bool IsHighlighted();
  }
}
