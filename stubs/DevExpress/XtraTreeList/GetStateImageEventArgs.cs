// Stand-in for the DevExpress XtraTreeList GetStateImageEventArgs: the state image index a node shows.
using DevExpress.XtraTreeList.Nodes;

namespace DevExpress.XtraTreeList
{
  public class GetStateImageEventArgs : NodeEventArgs
  {
    public GetStateImageEventArgs(TreeListNode node)
      : base(node)
    {
    }

    public int NodeImageIndex { get; set; }
  }
}
