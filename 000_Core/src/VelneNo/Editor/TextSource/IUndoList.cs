using System.Collections.Generic;

namespace VelneNo.Editor.TextSource
{
  /// <summary>
  /// A list of undo steps (one undo action); 077's UndoList is the plain list form.
  /// </summary>
  public interface IUndoList : IEnumerable<IUndoData>
  {
  }
}
