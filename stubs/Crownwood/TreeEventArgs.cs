// Stand-in for the Crownwood DotNetMagic tree control's event arguments: a node's event, a node's
// cancelable event, the start of a drag and a label control's event (the delegates stand in 043).
using System;
using System.ComponentModel;

namespace Crownwood.DotNetMagic.Controls
{
  public class NodeEventArgs : EventArgs
  {
    public NodeEventArgs(Node node)
    {
      Node = node;
    }

    public Node Node { get; }
  }

  public class CancelNodeEventArgs : CancelEventArgs
  {
    public CancelNodeEventArgs(Node node)
    {
      Node = node;
    }

    public Node Node { get; }
  }

  public class StartDragEventArgs : CancelEventArgs
  {
    public StartDragEventArgs(object obj)
    {
      Object = obj;
    }

    /// <summary>What is dragged: the node the drag starts on.</summary>
    public object Object { get; }
  }

  public class LabelControlEventArgs : EventArgs
  {
    public LabelControlEventArgs(Node node)
    {
      Node = node;
    }

    public Node Node { get; }
  }
}
