using System.Drawing;

namespace VelneNo.Editor
{
  /// <summary>
  /// The special-character settings (StyleSettings) as the renderer and a copying editor read
  /// them: shown or not, the symbols drawn for a tab (horizontal), a space (vertical), a line end
  /// (top left), the text end (top right) and a wrap (bottom left), as chars and strings, and
  /// their colour.
  /// </summary>
  internal interface StyleBase
  {
    bool GetIsActive();

    char GetHorizontalChar();

    char GetVerticalChar();

    char GetTopLeftChar();

    char GetTopRightChar();

    char GetBottomLeftChar();

    string GetTopLeftString();

    string GetTopRightString();

    string GetBottomLeftString();

    Color GetLineColor();
  }
}
