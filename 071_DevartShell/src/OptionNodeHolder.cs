/*
 * Holds an options-tree node together with the tree-list node that shows it, plus slots for its
 * page object, that page's control and two page flags. The constructor sets only the two nodes, so
 * the page fields start as null or false.
 */
using System.Windows.Forms;
using System.Xml.Serialization;

using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList.Nodes.Operations;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors;

using Devart.Shell;
using Common = Devart.Shell.Common;

using Devart.Shell.Controls;
using DevExpress.XtraVerticalGrid.Rows;

namespace Devart.Shell

{
	internal sealed class OptionNodeHolder
	{
		public OptionTreeNode Node;
		public TreeListNode TreeNode;
		public IOptionPage OptionPage;
		public Control PageControl;
		public bool HasPage;
		public bool PageLoadingFailed;

		public OptionNodeHolder(OptionTreeNode node, TreeListNode treeNode)
		{
			this.Node = node;
			this.TreeNode = treeNode;
		}
	}
}
