using System;
using System.Windows.Forms;

namespace Devart.Shell
{
  /// <summary>
  /// Raised when a hierarchy node is put on the clipboard or dragged: handlers may fill or replace
  /// the data object that goes with the node.
  /// </summary>
  public class DataObjectCreatedArgs : EventArgs
  {
    public DataObjectCreatedArgs(INode node, IDataObject dataObject)
    {
      Node = node;
      DataObject = dataObject;
    }

    public INode Node { get; private set; }

    public IDataObject DataObject { get; set; }
  }
}
