/*
 * Extension methods let tree-list nodes carry an outline node: BindOutlineNode stores it and flags
 * the node, and the getters cast each node to OutlineModel.OutlineNode to read it back.
 */
using System.Runtime.CompilerServices;
using DevExpress.XtraTreeList.Nodes;
using Devart.Shell;
using Devart.SytaTor;

namespace TreeListOutline
{
	internal static class TreeListOutlineExtensions
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool IsOutlineItem(this TreeListNode node)
		{
			// The cast throws if the node is not an OutlineModel.OutlineNode.
			return ((OutlineModel.OutlineNode)(object)node).IsOutlineItem();
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static TextSpan GetTextSpan(this TreeListNode node)
		{
			return ((OutlineModel.OutlineNode)(object)node).GetOutlineNode().TextSpan;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void BindOutlineNode(this TreeListNode node, IOutlineNode outlineNode)
		{
			// The same index is used for both, so the icon stays the same when the node is
			// selected.
			node.SelectImageIndex = (node.ImageIndex = outlineNode.ImageIndex);
			OutlineModel.OutlineNode treeNode=(OutlineModel.OutlineNode)(object)node;
			treeNode.SetOutlineNode(outlineNode);
			treeNode.SetIsOutlineItem(true);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static IOutlineNode GetOutlineNode(this TreeListNode node)
		{
			return ((OutlineModel.OutlineNode)(object)node).GetOutlineNode();
		}
	}
}
