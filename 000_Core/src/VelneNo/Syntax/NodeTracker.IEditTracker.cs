using System.Drawing;

namespace VelneNo.Syntax
{
  /// <summary>
  /// NodeTracker as the source's edit tracker: an edit at (column, line) moves the runs there by
  /// the deltas (SelectInBounds), a deleted rectangle takes out the runs in it (SelectInRectangle).
  /// </summary>
  internal partial class NodeTracker
  {
    void IEditTracker.OnTextEdited(int column, int line, int deltaX, int deltaY, EditAction action)
    {
      this.SelectInBounds(column, line, deltaX, deltaY, action);
    }

    void IEditTracker.OnRangeDeleted(Rectangle rect)
    {
      this.SelectInRectangle(rect);
    }
  }
}
