using System.Drawing;

namespace VelneNo.Editor
{
  /// <summary>
  /// The lines as the editor shows them (TextEditor, the display lines over the source): what
  /// the renderer reads of them.
  /// </summary>
  internal interface DocumentLines
  {
    int GetLineCount();

    string GetLineText(int line);

    /// <summary>The stored position (column, line) of a display position.</summary>
    Point GetPoint(int column, int line);
  }
}
