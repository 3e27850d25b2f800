using System.Drawing;

namespace VelneNo.Editor
{
  /// <summary>
  /// The edit control as the code editor (077) and the text comparer (041) reach it: one
  /// SyntaxEdit, or one of its split views.
  /// </summary>
  internal partial interface ISyntaxEdit
  {
    Point Position { get; set; }

    TextEditor DisplayLines { get; }

    IGutter Gutter { get; }

    Selection Selection { get; }

    IScrolling Scrolling { get; }

    void BeginUpdate();

    void EndUpdate();

    void MakeVisible(Point position, bool center);
  }
}
