// Stand-in for the DevExpress XtraTreeList GetSelectImageEventArgs: the image index a node shows.
using DevExpress.XtraTreeList.Nodes;

namespace DevExpress.XtraTreeList
{
  public class GetSelectImageEventArgs : NodeEventArgs
  {
    public GetSelectImageEventArgs(TreeListNode node)
      : base(node)
    {
    }

    public int NodeImageIndex { get; set; }
  }
}
