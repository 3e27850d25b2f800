using System;
using System.Collections;

namespace Devart.Shell
{
  /// <summary>
  /// A tree of data nodes that a tree control shows (DTreeList.Data): enumerating it gives the top
  /// nodes; StructureChanged tells that the nodes were built again.
  /// </summary>
  public interface ITreeDataModel : IEnumerable
  {
    event EventHandler StructureChanged;

    IEnumerable GetChildren(object node);

    bool IsExpanded(object node);
  }
}
