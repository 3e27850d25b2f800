using System.Drawing;
using VelneNo.Editor.TextSource;

namespace VelneNo.Editor
{
  /// <summary>080's document as the source's editing side (IEdit): a block insert keeps the caret where it was.</summary>
  internal partial class SourceEditor : IEdit
  {
    bool IEdit.InsertBlock(string text)
    {
      Point caret = GetCaretPosition();
      bool inserted = PasteText(text);
      SetCaretPosition(caret);
      return inserted;
    }
  }
}
