/*
 * Shows a document outline as a tree list and keeps the editor and the tree in step in both
 * directions. SetOutline or UpdateOutline lead to UpdateOutlineInternal, which creates the two
 * columns once, rebuilds the nodes from the outline tree when needed and then focuses the node for
 * the outline's active node. Focusing, double-clicking or pressing Enter on a node calls the
 * outline's Navigate, so the editor follows the tree. Message nodes, such as the empty-outline
 * text, use a separate word-wrapped column and cannot be focused. Finding the tree node for an
 * outline node relies on text spans: a binary search over each level's children, descending into
 * the match.
 */
using Devart.SytaTor.Data;
using Devart.Shell;
using Devart.Shell.Controls;
using DevExpress.Utils;
using DevExpress.XtraBars.Docking;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Popup;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList.Nodes.Operations;
using DevExpress.XtraTreeList.ViewInfo;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Wintellect.PowerCollections;

namespace Devart.SytaTor.DocumentOutline
{
  internal class TreeOutlineControl : CustomTreeList
  {
    private IOutline currentOutline;

    /// <summary>
    /// Gives the binary search in FindNodeByTextSpan indexed read access and a Count over a
    /// TreeListNodes collection.
    /// </summary>
    private class NodesWrapList : IList<TreeListNode>,
                                  ICollection<TreeListNode>,
                                  IEnumerable<TreeListNode>
    {
      private TreeListNodes nodes;

      public NodesWrapList(TreeListNodes nodes)
      {
        this.nodes = nodes;
      }

      public TreeListNode this[int index]
      {
        get { return nodes[index]; }
        set { }
      }

      public int Count
      {
        get { return nodes.Count; }
      }

      public bool IsReadOnly
      {
        get { return true; }
      }

      public void Add(TreeListNode item)
      {
      }

      public void Clear()
      {
      }

      public bool Contains(TreeListNode item)
      {
        throw new NotSupportedException();
      }

      public void CopyTo(TreeListNode[] array, int arrayIndex)
      {
      }

      public IEnumerator<TreeListNode> GetEnumerator()
      {
        throw new NotSupportedException();
      }

      public int IndexOf(TreeListNode item)
      {
        throw new NotSupportedException();
      }

      public void Insert(int index, TreeListNode item)
      {
      }

      public bool Remove(TreeListNode item)
      {
        throw new NotSupportedException();
      }

      public void RemoveAt(int index)
      {
      }

      System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
      {
        throw new NotSupportedException();
      }
    }

    /// <summary>
    /// The result is derived from whether the span of x contains the start of y's span, negated, so
    /// the binary search treats a node that contains the target's start as the match.
    /// </summary>
    private class OutlineNodesComparer : IComparer<TreeListNode>
    {
      public TreeListNode LastTested { get; private set; }

      public int Compare(TreeListNode x, TreeListNode y)
      {
        LastTested = x;
        TextSpan span1 = x.GetSpan();
        TextSpan span2 = y.GetSpan();
        return -span1.Contains(span2.Start);
      }

      private Size GetDistance(Point p1, Point p2)
      {
        return new Size(Math.Abs(p1.X - p2.X), Math.Abs(p1.Y - p2.Y));
      }
    }

    public TreeOutlineControl()
    {
      if (ServiceManager.Images != null)
        this.SelectImageList = ServiceManager.Images.ImageList;

      this.SetStyle(ControlStyles.DoubleBuffer, true);
    }

    /// <summary>
    /// Before the handle exists the call is ignored and the outline is not stored. A rebuild
    /// happens only for a different outline or when the columns are not built yet; otherwise only
    /// the active node is focused again.
    /// </summary>
    public void SetOutline(IOutline outline)
    {
      if (!this.IsHandleCreated)
        return;

      var rebuild = currentOutline != outline || Columns.Count == 0;
      currentOutline = outline;
      UpdateOutlineInternal(rebuild);
    }

    public void UpdateOutline()
    {
      UpdateOutlineInternal(true);
    }

    public event EventHandler DataSourceChanged;

    protected override void OnDoubleClick(EventArgs e)
    {
      base.OnDoubleClick(e);
      Navigate(true);
    }

    protected override void OnKeyDown(KeyEventArgs e)
    {
      base.OnKeyDown(e);
      if (e.Modifiers == Keys.None && e.KeyCode == Keys.Return)
        Navigate(true);
    }

    /// <summary>
    /// A handler of the custom-node event may supply the node; otherwise a DocumentOutlineTreeNode
    /// is made and bound to the IOutlineNode tag, which GetNode later reads back.
    /// </summary>
    protected override TreeListNode CreateNode(int nodeID, TreeListNodes owner, object tag)
    {
      var args = new CreateCustomNodeEventArgs(nodeID, owner, tag);
      RaiseCreateCustomNode(args);
      if (args.Node != null)
        return args.Node;

      var node = new DocumentOutlineTreeNode(nodeID, owner, tag);
      var outlineNode = tag as IOutlineNode;
      if (outlineNode != null)
        node.SetNode(outlineNode);

      return node;
    }

    protected override void RaiseFocusedNodeChanged(TreeListNode oldNode, TreeListNode newNode)
    {
      base.RaiseFocusedNodeChanged(oldNode, newNode);

      // Focus changes made by code while the control is unfocused, such as those from
      // MarkActiveNode, do not move the editor, and this navigation does not activate it.
      if (Focused)
        Navigate(false);
    }

    protected override void RaiseBeforeFocusNode(TreeListNode oldNode, TreeListNode newNode, ref bool canFocus)
    {
      // Message nodes are never focused, so Navigate is never called with one of them.
      if (newNode != null && newNode.Tag is IOutlineMessage)
        canFocus = false;
      else
        base.RaiseBeforeFocusNode(oldNode, newNode, ref canFocus);
    }

    private void BuildTree()
    {
      // Without an outline, a single message node with the empty-outline text is shown instead.
      var root = currentOutline?.Root ?? new OutlineNode(ShellSR.EmptyOutline) { IsMessage = true };

      BeginUnboundLoad();
      try
      {
        if (root != null)
          AppendNode(root, Nodes.ParentNode);

        // Only the top-level nodes are checked for removal.
        RemoveUnmatchedNodes(Nodes);
      }
      finally
      {
        EndUnboundLoad();
      }

      UpdateVisibleColumn(root);

      DataSourceChanged?.Invoke(this, EventArgs.Empty);

      // The first top-level node is expanded after each rebuild.
      if (Nodes != null && Nodes.FirstNode != null && !Nodes.FirstNode.Expanded)
        Nodes.FirstNode.Expanded = true;
    }

    private bool IsSingleNode(IOutlineNode outlineNode, TreeListNodes parentList)
    {
      return parentList.Count == 1 &&
             (outlineNode.Parent == null || outlineNode.Parent.Nodes.Count == 1);
    }

    private void RemoveUnmatchedNodes(TreeListNodes treeListNodes)
    {
      // Walking backwards keeps the unvisited indices valid while nodes are removed. Nodes without
      // the match flag are dropped, and kept nodes have the flag cleared for the next pass.
      for (int i = treeListNodes.Count - 1; i >= 0; i--)
      {
        var node = (DocumentOutlineTreeNode)treeListNodes[i];
        if (!node.OutlineMatch)
          treeListNodes.RemoveAt(i);
        else
          node.OutlineMatch = false;
      }
    }

    private TreeListNode AppendNode(IOutlineNode outlineNode, TreeListNode parentTreeNode)
    {
      // A leaf that is the only child of its parent and repeats the parent's text at the same
      // start is skipped and null is returned.
      if (!outlineNode.HasChildren && outlineNode.Parent != null && outlineNode.Parent.Nodes.Count == 1 &&
          outlineNode.TextSpan != null && outlineNode.Parent.TextSpan != null &&
          outlineNode.TextSpan.Start == outlineNode.Parent.TextSpan.Start &&
          outlineNode.Text == outlineNode.Parent.Text)
        return null;

      var nodeValues = new object[] { outlineNode.Text };
      TreeListNode newTreeNode = null;
      // Hidden non-root nodes get no tree node, and their children are attached to the nearest
      // shown ancestor instead, which flattens the tree.
      if (outlineNode.Visibility == VisibilityState.Visible || outlineNode.Parent == null)
      {
        newTreeNode = AppendNode(nodeValues, parentTreeNode, outlineNode);
        newTreeNode.SelectImageIndex = newTreeNode.ImageIndex = outlineNode.ImageIndex;
        // Message nodes put their text in column 1, the memo column, and all other nodes use
        // column 0.
        newTreeNode.SetValue(outlineNode is IOutlineMessage ? 1 : 0, outlineNode.Text);
      }

      if (outlineNode.Nodes != null)
      {
        for (int i = 0; i < outlineNode.Nodes.Count; i++)
        {
          TreeListNode childParent = newTreeNode;
          if (newTreeNode == null)
            childParent = parentTreeNode;

          DocumentOutlineTreeNode childNode = (DocumentOutlineTreeNode)AppendNode(outlineNode.Nodes[i], childParent);
          if (childNode != null)
            childNode.OutlineMatch = false;
        }
      }

      return newTreeNode;
    }

    /// <summary>
    /// Like AppendNode, but moves the new node to the given position among its siblings; nothing is
    /// moved when the node was skipped.
    /// </summary>
    private TreeListNode InsertNode(IOutlineNode outlineNode, TreeListNode parentTreeNode, int index)
    {
      var newNode = AppendNode(outlineNode, parentTreeNode);
      if (newNode != null)
        SetNodeIndex(newNode, index);
      return newNode;
    }

    private void UpdateVisibleColumn(IOutlineNode root)
    {
      if (root == null)
        return;

      var outlineMessage = root as IOutlineMessage;

      // Column 0 shows tree text and column 1 shows messages. Only one is visible, and row height
      // follows the wrapped message text only in message mode.
      if (outlineMessage != null && outlineMessage.IsMessage)
      {
        Columns[0].Visible = false;
        Columns[1].Visible = true;
        OptionsBehavior.AutoNodeHeight = true;
      }
      else
      {
        Columns[0].Visible = true;
        Columns[1].Visible = false;
        OptionsBehavior.AutoNodeHeight = false;
      }
    }

    /// <summary>
    /// A node with a span is found through a temporary tree node by span search. A node without a
    /// span is matched by identity among the children of its parent's tree node, falling back to
    /// that parent. If neither applies, the first top-level node is used.
    /// </summary>
    private TreeListNode FindNode(IOutlineNode node)
    {
      if (node == null || this.Nodes.Count == 0)
        return null;

      if (node.TextSpan != null)
      {
        var tempNode = this.CreateNode(0, this.Nodes, node);
        return this.FindNodeByTextSpan(tempNode, null);
      }
      else if (node.Parent != null)
      {
        var parentNode = this.FindNode(node.Parent);
        if (parentNode != null)
          return FindNodeByValue(node, parentNode);
      }

      return this.Nodes[0];
    }

    private static TreeListNode FindNodeByValue(IOutlineNode node, TreeListNode parentNode)
    {
      foreach (TreeListNode item in parentNode.Nodes)
      {
        if (item.GetNode() == node)
          return item;
      }
      // If no child matches, the parent's node is returned as the closest one.
      return parentNode;
    }

    /// <summary>
    /// Starts at the top level when parent is null. Each level is binary-searched for a child whose
    /// span contains the target's start; the search descends into that child and stops at the last
    /// level with a match. If even the top level has none, null is returned.
    /// </summary>
    private TreeListNode FindNodeByTextSpan(TreeListNode node, TreeListNode parent)
    {
      var nodesWrap = new NodesWrapList(parent != null ? parent.Nodes : this.Nodes);

      var comparer = new OutlineNodesComparer();
      int index;
      // Algorithms.BinarySearch returns how many items compare equal and sets index to the first
      // of them, so zero means no child at this level matches.
      if (Algorithms.BinarySearch(nodesWrap, node, comparer, out index) <= 0)
        return parent;

      return FindNodeByTextSpan(node, nodesWrap[index]);
    }

    /// <summary>
    /// The order matters: index 0 becomes the tree-text column and index 1 the message column, as
    /// AppendNode and UpdateVisibleColumn assume.
    /// </summary>
    private void InitColumns()
    {
      var textEdit = new RepositoryItemButtonEdit();
      textEdit.AllowHtmlDraw = DefaultBoolean.True;
      textEdit.TextEditStyle = TextEditStyles.HideTextEditor;
      textEdit.Buttons.Clear();

      var memoEdit = new RepositoryItemMemoEdit();
      memoEdit.AutoHeight = true;
      memoEdit.WordWrap = true;
      memoEdit.ReadOnly = true;

      RepositoryItems.Add(textEdit);
      RepositoryItems.Add(memoEdit);

      var outlineTreeColumn = Columns.Add();
      outlineTreeColumn.Caption = "OutlineTree";
      outlineTreeColumn.ColumnEdit = textEdit;
      outlineTreeColumn.OptionsColumn.AllowEdit = false;
      outlineTreeColumn.OptionsColumn.AllowFocus = true;
      outlineTreeColumn.OptionsColumn.ReadOnly = true;

      var outlineMessageColumn = Columns.Add();
      outlineMessageColumn.AppearanceCell.TextOptions.HAlignment = HorzAlignment.Center;
      outlineMessageColumn.Caption = "OutlineMessage";
      outlineMessageColumn.ColumnEdit = memoEdit;
      outlineMessageColumn.OptionsColumn.AllowEdit = false;
      outlineMessageColumn.OptionsColumn.AllowFocus = false;
      outlineMessageColumn.OptionsColumn.ReadOnly = true;
    }

    private void MarkActiveNode()
    {
      if (currentOutline != null)
      {
        var node = currentOutline.ActiveNode;
        TreeListNode tn = this.FindNode(node);
        // Only a visible node is focused, so the focus does not jump to a row inside a collapsed
        // branch.
        if (tn != null && tn.Visible)
          this.FocusedNode = tn;
      }
    }

    /// <summary>
    /// Any exception from the outline's navigation is swallowed, so it never leaves the focus,
    /// click or key handlers that call this method.
    /// </summary>
    private void Navigate(bool activate)
    {
      try
      {
        if (currentOutline != null && FocusedNode != null)
          currentOutline.Navigate(FocusedNode.GetNode(), activate);
      }
      catch
      { }
    }

    private void UpdateOutlineInternal(bool rebuild)
    {
      if (Columns.Count == 0)
        InitColumns();

      this.BeginUpdate();
      try
      {
        // Without a rebuild, the existing nodes are kept and only the active node is refocused.
        if (rebuild)
          BuildTree();

        MarkActiveNode();
      }
      finally
      {
        this.EndUpdate();
      }
    }
  }
}
