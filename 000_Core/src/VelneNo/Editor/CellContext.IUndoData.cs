using System.Drawing;
using VelneNo.Editor.TextSource;

namespace VelneNo.Editor
{
  /// <summary>
  /// SourceEditor's undo item as the undo step that the code editor (077) reads.
  /// </summary>
  internal partial class CellContext : IUndoData
  {
    Point IUndoData.Position
    {
      get { return Location; }
    }

    UndoOperation IUndoData.Operation
    {
      get { return Host; }
    }

    object IUndoData.Data
    {
      get { return Data; }
    }

    VelneNo.Syntax.EditAction IUndoData.Reason
    {
      get { return Kind; }
    }

    UndoItemFlags IUndoData.UndoFlag
    {
      get { return Layout; }
    }

    int IUndoData.UpdateCount
    {
      get { return Index; }
    }
  }
}
