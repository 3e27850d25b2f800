using System.Windows.Forms;

namespace Devart.Shell
{
  /// <summary>
  /// A hierarchy that takes data dragged onto its nodes in a hierarchy window.
  /// </summary>
  public interface IHierarchyDropTarget
  {
    int DragEnter(IDataObject dataObject, int keyState, INode targetNode, out DragDropEffects effect);

    int DragLeave();

    int DragOver(IDataObject dataObject, int keyState, INode targetNode, out DragDropEffects effect);

    int Drop(IDataObject dataObject, int keyState, INode[] nodes, INode targetNode, out DragDropEffects effect);
  }
}
