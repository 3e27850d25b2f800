/*
 * Shows an outline as a DevExpress tree list and keeps it in step with the outline as it changes,
 * reusing existing tree nodes where possible instead of clearing the tree. SetOutline and
 * RefreshTree go through UpdateTree, which creates the two columns once, rebuilds nodes by merging
 * the outline into the current tree, and then focuses the node for the outline's active node.
 * MergeNode marks each tree node it reuses as matched, and RemoveUnmatchedNodes then deletes the
 * unmarked ones and clears the marks for the next pass. Focus changes, double-click and Enter pass
 * the focused node back to the outline's Navigate.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Container;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;
using Devart.SytaTor;
using Devart.Shell;
using Devart.Shell.Controls;

namespace OutlineTree
{
	/// <summary>
	/// Tree list whose rows mirror an outline; message rows use a second, wrapping column and can't
	/// be focused.
	/// </summary>
	internal class OutlineTreeView : CustomTreeList
	{
		/// <summary>
		/// Outline currently shown; null makes RebuildNodes show the empty-outline message row
		/// instead.
		/// </summary>
		private IOutline outline;

		/// <summary>
		/// Raised after each node rebuild, once the column layout fits the new root.
		/// </summary>
		public event EventHandler Rebuilt;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public OutlineTreeView()
		{
			// Uses the shell's shared image list, so outline image indexes refer to it.
			base.SelectImageList = ServiceManager.Images.ImageList;
			SetStyle(ControlStyles.DoubleBuffer, true);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetOutline(IOutline value)
		{
			// Before the handle exists the call returns without storing the value.
			if (!base.IsHandleCreated)
			{
				return;
			}
			// A rebuild is needed when the outline reference changes or the columns don't exist
			// yet; otherwise only the active node is refocused.
			bool flag = outline != value || base.Columns.Count == 0;
			outline = value;
			UpdateTree(flag);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void RefreshTree()
		{
			UpdateTree(true);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void OnDoubleClick(EventArgs e)
		{
			base.OnDoubleClick(e);
			// Passes true as the activate flag, as Enter does; plain focus changes pass false.
			NavigateToFocusedNode(true);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			if (e.Modifiers == Keys.None && e.KeyCode == Keys.Return)
			{
				NavigateToFocusedNode(true);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override TreeListNode CreateNode(int nodeId, TreeListNodes owner, object tag)
		{
			CreateCustomNodeEventArgs createCustomNodeEventArgs = new CreateCustomNodeEventArgs(nodeId, owner, tag);
			this.RaiseCreateCustomNode(createCustomNodeEventArgs);
			if (createCustomNodeEventArgs.Node != null)
			{
				return createCustomNodeEventArgs.Node;
			}
			OutlineTreeNode treeNode = new OutlineTreeNode(nodeId, owner, tag);
			IOutlineNode outlineNode = tag as IOutlineNode;
			if (outlineNode != null)
			{
				OutlineNodeHelper.AttachOutlineNode(treeNode, outlineNode);
			}
			return treeNode;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void RaiseFocusedNodeChanged(TreeListNode oldNode, TreeListNode newNode)
		{
			base.RaiseFocusedNodeChanged(oldNode, newNode);
			// Only while the control has input focus, so focus set by FocusActiveNode without
			// input focus doesn't navigate back to the outline.
			if (Focused)
			{
				NavigateToFocusedNode(false);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void RaiseBeforeFocusNode(TreeListNode oldNode, TreeListNode newNode, ref bool canFocus)
		{
			// Message rows are informational and can never receive focus.
			if (newNode != null && newNode.Tag is IOutlineMessage)
			{
				canFocus = false;
				return;
			}
			base.RaiseBeforeFocusNode(oldNode, newNode, ref canFocus);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void RebuildNodes()
		{
			IOutlineNode outlineNode = outline?.Root;
			if (outlineNode == null)
			{
				// A placeholder message node stands in for a missing outline or root, so the tree
				// still shows one row.
				outlineNode = new OutlineNode(ShellSR.EmptyOutline)
				{
					IsMessage = true
				};
			}
			// Unbound load batches the node changes made by the merge.
			BeginUnboundLoad();
			try
			{
				int num = 0;
				if (outlineNode != null)
				{
					// The root merges into the top-level nodes starting at position 0; leftovers
					// are then removed.
					MergeNode(outlineNode, base.Nodes, ref num);
				}
				RemoveUnmatchedNodes(base.Nodes);
			}
			finally
			{
				EndUnboundLoad();
			}
			UpdateColumns(outlineNode);
			Rebuilt?.Invoke(this, EventArgs.Empty);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool IsSingleNode(IOutlineNode outlineNode, TreeListNodes nodes)
		{
			// True when this level holds exactly one tree node and the outline node is also alone
			// at its level, so the existing node is reused even when it isn't equal.
			return nodes.Count == 1 && (outlineNode.Parent == null || outlineNode.Parent.Nodes.Count == 1);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void MergeNode(IOutlineNode outlineNode, TreeListNodes nodes, ref int index)
		{
			// Set once an existing tree node is reused for outlineNode.
			bool flag = false;
			if (nodes != null && nodes.Count > 0)
			{
				// Searching starts at index, so outline siblings match tree nodes in order.
				// Example: tree [A,B,C], outline [A,C]: A matches at 0 and index becomes 1; C is
				// searched from 1, matches at 2 and index becomes 3; B stays unmatched and is
				// removed.
				for (int i = index; i < nodes.Count; i++)
				{
					OutlineTreeNode treeNode = (OutlineTreeNode)nodes[i];
					if (!treeNode.IsMatched())
					{
						if (this.IsSingleNode(outlineNode, nodes) || outlineNode.Equals(treeNode.GetOutlineNode()))
						{
							treeNode.SetOutlineNode(outlineNode);
							// The mark keeps this node from matching again and spares it in
							// RemoveUnmatchedNodes.
							treeNode.SetMatched(flag = true);
							treeNode.SelectImageIndex = (treeNode.ImageIndex = outlineNode.ImageIndex);
							// Message text goes into the second column, other text into the first,
							// matching the column layout set by UpdateColumns.
							treeNode.SetValue(((outlineNode is IOutlineMessage) ? 1 : 0), outlineNode.Text);
							index = i;
							if (outlineNode.Nodes != null)
							{
								int num = 0;
								int j = 0;
								while (j < outlineNode.Nodes.Count)
								{
									// Each child level has its own position counter, starting at
									// 0.
									this.MergeNode(outlineNode.Nodes[j], treeNode.Nodes, ref num);
									j++;
								}
							}
							this.RemoveUnmatchedNodes(treeNode.Nodes);
							break;
						}
					}
				}
			}
			if (!flag)
			{
				// No reusable node was found, so a new subtree is placed at the current position.
				this.InsertOutlineNode(outlineNode, nodes.ParentNode, index);
			}
			index++;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void RemoveUnmatchedNodes(TreeListNodes nodes)
		{
			// Walks backwards so RemoveAt doesn't shift the nodes still to be visited.
			for (int i = nodes.Count - 1; i >= 0; i--)
			{
				OutlineTreeNode treeNode = (OutlineTreeNode)nodes[i];
				if (!treeNode.IsMatched())
				{
					nodes.RemoveAt(i);
				}
				else
				{
					// Clearing the mark on kept nodes readies them for the next rebuild.
					treeNode.SetMatched(false);
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private TreeListNode AppendOutlineNode(IOutlineNode outlineNode, TreeListNode parentNode)
		{
			// Message rows leave the first cell empty and put the text in the second.
			object[] array = (outlineNode is IOutlineMessage) ? new object[]
			{
				null,
				outlineNode.Text
			} : new object[]
			{
				outlineNode.Text
			};
			TreeListNode treeListNode = null;
			// A node without Visible visibility gets no row unless it is the root; its children
			// are then attached to parentNode, lifting them one level.
			if (outlineNode.Visibility == VisibilityState.Visible || outlineNode.Parent == null)
			{
				treeListNode = this.AppendNode(array, parentNode, outlineNode);
				treeListNode.SelectImageIndex = (treeListNode.ImageIndex = outlineNode.ImageIndex);
			}
			IList<IOutlineNode> nodes = outlineNode.Nodes;
			if (nodes != null)
			{
				for (int i = 0; i < nodes.Count; i++)
				{
					OutlineTreeNode treeNode = (OutlineTreeNode)this.AppendOutlineNode(nodes[i], treeListNode ?? parentNode);
					if (treeNode != null)
					{
						// Fresh nodes start unmatched for the next merge pass.
						treeNode.SetMatched(false);
					}
				}
			}
			// Null when the node was hidden, so the caller has no row to position.
			return treeListNode;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private TreeListNode InsertOutlineNode(IOutlineNode outlineNode, TreeListNode parentNode, int index)
		{
			TreeListNode treeListNode = this.AppendOutlineNode(outlineNode, parentNode);
			if (treeListNode != null)
			{
				// AppendNode adds at the end; this moves the new row to the merge position.
				base.SetNodeIndex(treeListNode, index);
			}
			return treeListNode;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateColumns(IOutlineNode outlineNode)
		{
			if (outlineNode == null)
			{
				return;
			}
			IOutlineMessage outlineMessage = outlineNode as IOutlineMessage;
			// A message root shows only the wrapping second column, with row heights that grow to
			// fit the text.
			if (outlineMessage != null && outlineMessage.IsMessage)
			{
				base.Columns[0].Visible = false;
				base.Columns[1].Visible = true;
				base.OptionsBehavior.AutoNodeHeight = true;
				return;
			}
			base.Columns[0].Visible = true;
			base.Columns[1].Visible = false;
			base.OptionsBehavior.AutoNodeHeight = false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private TreeListNode FindTreeNode(IOutlineNode outlineNode)
		{
			if (outlineNode == null || this.Nodes.Count == 0)
			{
				return null;
			}
			// Nodes with a text span are found by span containment from the top level down; others
			// through their parent chain.
			if (outlineNode.TextSpan != null)
			{
				// A probe node built around outlineNode gives the comparer a span to compare
				// against.
				return this.FindNodeBySpan(this.CreateNode(0, this.Nodes, outlineNode), null);
			}
			if (outlineNode.Parent != null)
			{
				TreeListNode treeListNode = this.FindTreeNode(outlineNode.Parent);
				if (treeListNode != null)
				{
					return FindChildNode(outlineNode, treeListNode);
				}
			}
			// Falls back to the first top-level node when no better match is found.
			return this.Nodes[0];
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static TreeListNode FindChildNode(IOutlineNode outlineNode, TreeListNode parentNode)
		{
			// Matches by reference to the linked outline node; with no match the parent itself is
			// returned.
			foreach (object obj in parentNode.Nodes)
			{
				TreeListNode treeListNode = (TreeListNode)obj;
				if (OutlineNodeHelper.GetOutlineNode(treeListNode) == outlineNode)
				{
					return treeListNode;
				}
			}
			return parentNode;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private TreeListNode FindNodeBySpan(TreeListNode node, TreeListNode parentNode)
		{
			// The adapter gives the binary search an IList view of one level of nodes.
			OutlineTreeView.NodeListAdapter nodeListAdapter = new OutlineTreeView.NodeListAdapter((parentNode != null) ? parentNode.Nodes : this.Nodes);
			OutlineTreeView.NodeSpanComparer nodeSpanComparer = new OutlineTreeView.NodeSpanComparer();
			int num;
			// When the search reports no match at this level, parentNode, the deepest node found
			// so far, is the result; otherwise the search continues in the matching node's
			// children.
			if (Wintellect.PowerCollections.Algorithms.BinarySearch<TreeListNode>(nodeListAdapter, node, nodeSpanComparer, out num) <= 0)
			{
				return parentNode;
			}
			return this.FindNodeBySpan(node, nodeListAdapter[num]);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void CreateColumns()
		{
			// Display-only editor for the outline column: HTML text, hidden text editor and no
			// buttons.
			RepositoryItemButtonEdit repositoryItemButtonEdit = new RepositoryItemButtonEdit();
			repositoryItemButtonEdit.AllowHtmlDraw = DefaultBoolean.True;
			repositoryItemButtonEdit.TextEditStyle = TextEditStyles.HideTextEditor;
			repositoryItemButtonEdit.Buttons.Clear();
			// Read-only word-wrapping memo that lets long message text grow the row.
			RepositoryItemMemoEdit repositoryItemMemoEdit = new RepositoryItemMemoEdit();
			repositoryItemMemoEdit.AutoHeight = true;
			repositoryItemMemoEdit.WordWrap = true;
			repositoryItemMemoEdit.ReadOnly = true;
			base.RepositoryItems.Add(repositoryItemButtonEdit);
			base.RepositoryItems.Add(repositoryItemMemoEdit);
			// UpdateColumns relies on this order: column 0 for outline text, column 1 for
			// messages.
			TreeListColumn treeListColumn = base.Columns.Add();
			treeListColumn.Caption = "OutlineTree";
			treeListColumn.ColumnEdit = repositoryItemButtonEdit;
			treeListColumn.OptionsColumn.AllowEdit = false;
			treeListColumn.OptionsColumn.AllowFocus = true;
			treeListColumn.OptionsColumn.ReadOnly = true;
			TreeListColumn treeListColumn2 = base.Columns.Add();
			treeListColumn2.AppearanceCell.TextOptions.HAlignment = HorzAlignment.Center;
			treeListColumn2.Caption = "OutlineMessage";
			treeListColumn2.ColumnEdit = repositoryItemMemoEdit;
			treeListColumn2.OptionsColumn.AllowEdit = false;
			treeListColumn2.OptionsColumn.AllowFocus = false;
			treeListColumn2.OptionsColumn.ReadOnly = true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void FocusActiveNode()
		{
			if (outline != null)
			{
				IOutlineNode activeNode = outline.ActiveNode;
				TreeListNode treeListNode;
				// The node is focused only when a row is found and it is visible.
				if ((treeListNode = this.FindTreeNode(activeNode)) != null && treeListNode.Visible)
				{
					base.FocusedNode = treeListNode;
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void NavigateToFocusedNode(bool activate)
		{
			// Any exception from Navigate is discarded, so a failed navigation leaves the tree as
			// it is.
			try
			{
				if (outline != null && base.FocusedNode != null)
				{
					outline.Navigate(OutlineNodeHelper.GetOutlineNode(base.FocusedNode), activate);
				}
			}
			catch
			{
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateTree(bool rebuild)
		{
			// Columns must exist before a rebuild, because UpdateColumns and SetValue address
			// columns 0 and 1.
			if (base.Columns.Count == 0)
			{
				CreateColumns();
			}
			// The rebuild and the refocus are drawn as one update.
			BeginUpdate();
			try
			{
				if (rebuild)
				{
					RebuildNodes();
				}
				FocusActiveNode();
			}
			finally
			{
				EndUpdate();
			}
		}

		/// <summary>
		/// Read-only IList view over a TreeListNodes collection for the binary search; only the
		/// indexer getter, Count, enumeration and lookups return data, and the mutating members
		/// change nothing.
		/// </summary>
		private class NodeListAdapter : IList<TreeListNode>, ICollection<TreeListNode>, IEnumerable<TreeListNode>, IEnumerable
		{
			private TreeListNodes nodes;

			public TreeListNode this[int index]
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return this.nodes[index];
				}
				[MethodImpl(MethodImplOptions.NoInlining)]
				set
				{
				}
			}

			public int Count
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return this.nodes.Count;
				}
			}

			public bool IsReadOnly
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return true;
				}
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public NodeListAdapter(TreeListNodes nodes)
			{
				this.nodes = nodes;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public void Add(TreeListNode item)
			{
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public void Clear()
			{
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public bool Contains(TreeListNode item)
			{
				return this.IndexOf(item) >= 0;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public void CopyTo(TreeListNode[] array, int arrayIndex)
			{
			}

			public IEnumerator<TreeListNode> GetEnumerator()
			{
				for (int i = 0; i < this.nodes.Count; i++)
				{
					yield return this.nodes[i];
				}
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public int IndexOf(TreeListNode item)
			{
				for (int i = 0; i < this.nodes.Count; i++)
				{
					if (this.nodes[i] == item)
					{
						return i;
					}
				}
				return -1;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public void Insert(int index, TreeListNode item)
			{
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public bool Remove(TreeListNode item)
			{
				return false;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public void RemoveAt(int index)
			{
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			IEnumerator IEnumerable.GetEnumerator()
			{
				return this.GetEnumerator();
			}
		}

		/// <summary>
		/// Orders nodes by their text spans for the binary search and records the last left-hand
		/// node it saw.
		/// </summary>
		private class NodeSpanComparer : IComparer<TreeListNode>
		{
			private TreeListNode lastNode;

			[MethodImpl(MethodImplOptions.NoInlining)]
			public TreeListNode GetLastNode()
			{
				return this.lastNode;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public int Compare(TreeListNode x, TreeListNode y)
			{
				// Remembers the x argument of the latest comparison for GetLastNode.
				this.lastNode = x;
				TextSpan span = OutlineNodeHelper.GetTextSpan(x);
				TextSpan otherSpan = OutlineNodeHelper.GetTextSpan(y);
				return -span.Contains(otherSpan.Start);
			}
		}
	}
}
