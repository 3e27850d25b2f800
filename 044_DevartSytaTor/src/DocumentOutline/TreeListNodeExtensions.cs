/*
 * Extension helpers that read or set outline data on tree nodes, casting each node to
 * DocumentOutlineTreeNode, so any other node type throws InvalidCastException.
 */
using DevExpress.XtraTreeList.Nodes;

namespace Devart.SytaTor.DocumentOutline
{
  internal static class TreeListNodeExtensions
  {
    public static bool IsMatched(this TreeListNode treeListNode)
    {
      return ((DocumentOutlineTreeNode) treeListNode).OutlineMatch;
    }

    public static Devart.Shell.TextSpan GetSpan(this TreeListNode treeListNode)
    {
      return ((DocumentOutlineTreeNode) treeListNode).OutlineNode.TextSpan;
    }

    /// <summary>
    /// Uses the outline node's image for both the normal and the selected state, and marks the tree
    /// node as matched.
    /// </summary>
    public static void SetNode(this TreeListNode treeListNode, IOutlineNode outlineNode)
    {
      treeListNode.SelectImageIndex = treeListNode.ImageIndex = outlineNode.ImageIndex;
      DocumentOutlineTreeNode outlineTreeNode = (DocumentOutlineTreeNode) treeListNode;
      outlineTreeNode.OutlineNode = outlineNode;
      outlineTreeNode.OutlineMatch = true;
    }

    public static IOutlineNode GetNode(this TreeListNode treeListNode)
    {
      return ((DocumentOutlineTreeNode) treeListNode).OutlineNode;
    }
  }
}
