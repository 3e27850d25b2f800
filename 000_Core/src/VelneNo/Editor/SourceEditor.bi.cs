using System.Drawing;
using VelneNo.Syntax;

namespace VelneNo.Editor
{
  /// <summary>
  /// SourceEditor as bi: the short names its callers use, each over SourceEditor's own member
  /// (adv/rp bracket an edit, adw marks a line range dirty, ady/adz read and write the pending
  /// edit-event flags, aco/acu move the caret, act answers it).
  /// </summary>
  internal partial class SourceEditor : bi
  {
    public int adv(EditAction action)
    {
      return BeginEdit(action);
    }

    public int rp()
    {
      return EndEdit();
    }

    public void adw(int first, int last)
    {
      MarkLinesDirty(first, last);
    }

    public EditEventKind ady()
    {
      return GetEditState();
    }

    public void adz(EditEventKind value)
    {
      SetEditState(value);
    }

    public void aco(int x, int y)
    {
      MoveCaretTo(x, y);
    }

    public Point act()
    {
      return GetCaretPosition();
    }

    public void acu(Point value)
    {
      SetCaretPosition(value);
    }

    /// <summary>The buffer's line delimiter (ITextBuffer.GetFileName), put between joined lines.</summary>
    string bi.GetFileName()
    {
      return GetDocument().GetFileName();
    }
  }
}
