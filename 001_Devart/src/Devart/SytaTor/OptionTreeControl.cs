using System;
using System.Windows.Forms;
using Crownwood.DotNetMagic.Controls;
using System.Drawing;
using Devart.Shell.Utils;
using Devart.Shell.Common.OptionGroup;

namespace Devart.SytaTor
{
	/// <summary>
	/// TreeControl that uses OptionTreeNode as node type and implement some extra handling 
	/// </summary>
	public class OptionTreeControl : TreeControl
	{
		bool nodeEventResponce = false;

		/// <summary>
		/// If true, treat OnAfterCheck as control's state change, otherwise - as nodes state change
		/// </summary>
		public bool NodeEventResponce
		{
			set { nodeEventResponce = value; }
			get { return nodeEventResponce; }
		}

		event EventHandler nodeStateChange;
		public EventHandler NodeStateChange
		{
			set { nodeStateChange = value; }
			get { return nodeStateChange; }
		}


		public OptionTreeControl()
			: base()
		{
			MouseWheelUnits = 1;
		}

		/// <summary>
		/// Update all ebditable groups datas and reposition editable groups' edit buttons.
		/// </summary>
		public void ChildNodesButtonReposition()
		{
			foreach (Node node in Nodes)
				((OptionTreeNode)node).ChildNodesButtonReposition(node.Expanded);
		}

		public override void OnAfterSelect(Node n)
		{
			base.OnAfterSelect(n);
			if (nodeStateChange != null)
				nodeStateChange(this, new TreeNodeEventArgs(((OptionTreeNode)n).FolderView ? null : n.Tag, n.Checked));
		}

		public override void OnAfterCheck(Node n)
		{
			base.OnAfterCheck(n);
			// Unchecking a radio item happens when a sibling gets checked; only the newly checked
			// item reports, so the description is not set twice.
			if (n.CheckStates == NodeCheckStates.Radio && !n.Checked)
				return;
			// Checking a node that is not selected only moves the selection; the description then
			// comes from OnAfterSelect.
			if (nodeEventResponce && this.SelectedNode != n)
			{
				this.SelectedNode = n;
				return;
			}
			if (nodeEventResponce && nodeStateChange != null)
				nodeStateChange(this, new TreeNodeEventArgs(((OptionTreeNode)n).FolderView ? null : n.Tag, n.Checked));
		}

		/// <summary>
		/// Update all tree's nodes datas
		/// </summary>
		/// <param name="optionGroup">OptionGroup that contains node options</param>
		public void ProcessNodesState(OptionGroup optionGroup)
		{
			foreach (Node node in Nodes)
				((OptionTreeNode)node).RetrieveNodeValue(optionGroup);
		}

		protected override void OnHorzValueChanged(object sender, EventArgs e)
		{
			base.OnHorzValueChanged(sender, e);
			UpdateEditingButtons();
		}

		protected override void OnVertValueChanged(object sender, EventArgs e)
		{
			base.OnVertValueChanged(sender, e);
			UpdateEditingButtons();
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			if ((e.KeyCode == Keys.Space) && SelectedNode != null)
				this.ProcessNodeCheckState(this.SelectedNode, !this.SelectedNode.Checked);
			else if ((e.KeyCode == Keys.F2) && SelectedNode != null)
				((OptionTreeNode)SelectedNode).EditValue();
			base.OnKeyDown(e);
		}

		private bool NodeChecked;

		protected override void OnMouseDown(MouseEventArgs e)
		{
			Node node = this.SelectedNode;
			// Records whether the press landed inside the selected node's bounds; OnMouseUp
			// toggles the check only in that case, so the first click on a node just selects it.
			this.NodeChecked = node != null && this.FindDisplayNodeFromY(e.Y) == node && IsCheckBehind(e.Location);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			Node src = null;
			bool newCheckState = false;
			bool processCheckState = false;
			if (this.NodeChecked && e.Button == MouseButtons.Left)
			{
				src = this.FindDisplayNodeFromY(e.Y);
				if (src != null)
				{
					newCheckState = !src.Checked;
					processCheckState = true;
				}
			}
			// The base mouse-down handling is run on release, which keeps selection behaviour
			// while the toggle waits for the release position.
			base.OnMouseDown(e);
			if (processCheckState)
				this.ProcessNodeCheckState(src, newCheckState);
		}

		private void UpdateEditingButtons()
		{
			foreach (Node node in Nodes)
				((OptionTreeNode)node).OnScrollNodes();
		}

		private void ProcessNodeCheckState(Node src, bool newCheckState)
		{
			Node selected = SelectedNode;
			if (selected == null)
				return;
			if (selected.CheckStates == NodeCheckStates.Radio)
			{
				// Radio items can only be turned on by the user; turning off happens through the
				// sibling getting checked.
				src.Checked = true;
				return;
			}
			if (selected.CheckStates == NodeCheckStates.TwoStateCheck)
				src.Checked = newCheckState;
		}

		private bool IsCheckBehind(Point location)
		{
			// Mouse coordinates are shifted by the clip offset so they compare with node bounds in
			// scrolled tree coordinates.
			Point realLocation = new Point(location.X + this.ClipRectangle.X, location.Y + this.ClipRectangle.Y);
			Node node = SelectedNode;
			if (node != null)
				return node.Bounds.Contains(realLocation);
			return false;
		}
	}

	/// <summary>
	/// EventArgs type that contains option tag and option state
	/// </summary>
	public class TreeNodeEventArgs : EventArgs
	{
		private object tag;
		private bool checkState;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="tag">Option name</param>
		/// <param name="checkState">If <c>false</c> its a TabPage selection, else - its a checkbox value</param>
		public TreeNodeEventArgs(object tag, bool checkState)
		{
			this.tag = tag;
			this.checkState = checkState;
		}
		/// <summary>
		/// Option name getter
		/// </summary>
		public object Tag
		{
			get { return this.tag; }
		}
		/// <summary>
		/// Option state getter
		/// </summary>
		public bool CheckState
		{
			get { return this.checkState; }
		}
	}
}
