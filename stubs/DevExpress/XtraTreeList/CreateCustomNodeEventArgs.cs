// Stand-in for DevExpress.XtraTreeList.CreateCustomNodeEventArgs: lets a handler make the node object of a new tree
// list node itself.
using System;
using DevExpress.XtraTreeList.Nodes;

namespace DevExpress.XtraTreeList
{
  public class CreateCustomNodeEventArgs : EventArgs
  {
    public CreateCustomNodeEventArgs(int nodeId, TreeListNodes owner, object tag)
    {
      NodeID = nodeId;
      Owner = owner;
      Tag = tag;
    }

    public int NodeID { get; private set; }

    public TreeListNodes Owner { get; private set; }

    public object Tag { get; private set; }

    /// <summary>The node the handler made; null lets the tree list make its own.</summary>
    public TreeListNode Node { get; set; }
  }

  public delegate void CreateCustomNodeEventHandler(object sender, CreateCustomNodeEventArgs e);
}
