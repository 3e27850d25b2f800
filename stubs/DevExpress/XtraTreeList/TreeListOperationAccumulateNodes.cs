// Stand-in for the DevExpress XtraTreeList TreeListOperationAccumulateNodes: gathers every node the
// iterator visits, collapsed children included.
using System.Collections.Generic;

namespace DevExpress.XtraTreeList.Nodes.Operations
{
  public class TreeListOperationAccumulateNodes : TreeListOperation
  {
    private readonly List<TreeListNode> nodes = new List<TreeListNode>();

    public List<TreeListNode> Nodes
    {
      get { return nodes; }
    }

    public override void Execute(TreeListNode node)
    {
      nodes.Add(node);
    }
  }
}
