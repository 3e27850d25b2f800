using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using Devart.Shell;
using Devart.Shell.Controls;

namespace Devart.SytaTor.DocumentOutline
{
	/// <summary>
	/// Represents a node of outline tree.
	/// </summary>
	internal class DocumentOutlineTreeNode : CustomTreeListNode
	{
		public DocumentOutlineTreeNode(int id, TreeListNodes owner, object tag)
			: base(id, owner)
		{
			this.Tag = tag;
		}

		/// <summary>
		/// Gets the group index of node.
		/// </summary>
		public new int GroupIndex
		{
			get
			{
				IOutlineGroupNode outlineGroupNode= this.GroupNode;
				// Nodes whose tag is not a group node report group index 0, which IsGroup treats
				// as no group.
				return (outlineGroupNode!=null) ? outlineGroupNode.GroupIndex : 0;
			}
		}

		/// <summary>
		/// Get a value whether node has child nodes.
		/// </summary>
		public override bool HasChildren
		{
			get
			{
				// A group root counts as having children only with more than one child, so a lone
				// child does not make it expandable.
				return base.HasChildren && ((!IsGroupRoot) || (Nodes.Count > 1));
			}
			set
			{
				base.HasChildren = value;
			}
		}

		public bool IsGroup
		{
			get
			{
				return this.GroupIndex > 0;
			}
		}

		public bool IsGroupRoot { get; set; }

		/// <summary>
		/// Gets display text.
		/// </summary>
		/// <param name="columnID">Column ID.</param>
		public override string GetDisplayText(object columnID)
		{
			if (!this.IsGroupRoot)
				return base.GetDisplayText(columnID);
			// Group roots show their group title instead of column text; the tag must then be a
			// group node or this throws.
			return this.GroupNode.GroupTitle;
		}

		/// <summary>
		/// Gets or sets outline node.
		/// </summary>
		public IOutlineNode OutlineNode { get; set; }

		public bool OutlineMatch { get; set; }

		/// <summary>
		/// Gets outline group node.
		/// </summary>
		private IOutlineGroupNode GroupNode
		{
			get { return this.Tag as IOutlineGroupNode; }
		}

	}
}
