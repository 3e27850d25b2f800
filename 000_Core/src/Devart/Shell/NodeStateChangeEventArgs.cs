using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Devart.Shell
{
  /// <summary>
  /// A hierarchy's check change: the node that changed (null when several did), its new state and
  /// every checked node after it.
  /// </summary>
  public class NodeStateChangeEventArgs : EventArgs
  {
    public NodeStateChangeEventArgs(INode node, CheckState checkState, List<INode> checkedNode)
    {
      Node = node;
      CheckState = checkState;
      CheckedNode = checkedNode;
    }

    public INode Node { get; }

    public CheckState CheckState { get; }

    public List<INode> CheckedNode { get; }
  }
}
