using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;

namespace Devart.Shell.Controls
{
  /// <summary>A tree list whose nodes are CustomTreeListNode, so a filter can mark its matches in them.</summary>
  public class CustomTreeList : TreeList
  {
    protected override TreeListNode CreateNode(int nodeId, TreeListNodes owner, object tag)
    {
      return new CustomTreeListNode(nodeId, owner);
    }
  }
}
