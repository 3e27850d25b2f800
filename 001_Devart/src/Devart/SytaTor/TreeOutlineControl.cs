/*
 * Tree view that mirrors an IOutline. It listens for the outline's change events and merges the
 * outline's visible nodes into its own, reusing tree nodes that compare equal and dropping the
 * rest. A refresh comes from UpdateTree, from the first change after UpdateTree, or from a 2000 ms
 * timer for delayed changes, and is posted to the UI thread when needed; while the control cannot
 * be seen, the refresh waits for the next visible paint. Selection, double-click and Enter send
 * synchronization or navigation back to the outline. The Matched flag in each node's
 * OutlineNodeInfo links the merge code to RemoveUnmatchedNodes.
 */
using Devart.Shell;
using Devart.Shell.Controls;
namespace Devart.SytaTor
{
    using Crownwood.DotNetMagic.Controls;
    using Devart.SytaTor.Controls;
    using System;
    using System.Drawing;
    using System.Threading;
    using System.Windows.Forms;

    public class TreeOutlineControl : CustomTreeView
    {
        private IOutline outline;
        /// <summary>
        /// Set when a delayed change arms the timer; cleared by each tick and by OutlineChanging,
        /// which turns a pending tick into a no-op.
        /// </summary>
        private bool updatePending;
        /// <summary>
        /// Set by UpdateTree so that the next OutlineChanged refreshes at once instead of waiting
        /// for the timer; cleared by that change.
        /// </summary>
        private bool updateRequested;
        private System.Threading.Timer updateTimer;
        /// <summary>
        /// Set when a refresh was skipped because the control was hidden or off screen; OnPaint
        /// performs it later.
        /// </summary>
        private bool refreshOnPaint;
        /// <summary>
        /// Set on every outline change and cleared after a refresh; UpdateTree forces a rebuild
        /// only while it is set.
        /// </summary>
        private bool needsRefresh = true;

        public TreeOutlineControl(IOutline outline)
        {
            base.BorderStyle = TreeBorderStyle.None;
            base.DoubleClickExpand = ClickExpandAction.None;
            base.ImageList = ServiceManager.Images.ImageList;
            base.SetStyle(ControlStyles.DoubleBuffer, true);
            // Created disarmed, with due time and period of -1; OnOutlineChanged arms it.
            this.updateTimer = new System.Threading.Timer(new TimerCallback(this.OnTimerTick), null, -1, -1);
            this.outline = outline;
            if (outline != null)
            {
                outline.OutlineChanged += new OutlineChangedEventHandler(this.OnOutlineChanged);
                outline.OutlineChanging += new OutlineChangingEventHandler(this.OnOutlineChanging);
            }
        }

        /// <summary>
        /// Used by double-click, so it uses the current mouse position, not the selected node.
        /// </summary>
        private void NavigateToNodeUnderMouse()
        {
            this.NavigateToNode(base.GetNodeAt(base.PointToClient(Control.MousePosition)));
        }

        private void NavigateToNode(Node nodeAt)
        {
            if (nodeAt != null)
            {
                bool toggleNode = true;
                if (this.outline != null)
                {
                    // The outline is cast to Control to find its hosting document window, which is
                    // activated before navigating.
                    IDocumentWindow window = ServiceManager.Windows.GetWindowFromControl(this.outline as Control) as IDocumentWindow;
                    if (window != null)
                    {
                        window.Activate();
                    }
                    // The node is toggled only when the outline reports that it did not handle the
                    // navigation, or when there is no outline.
                    toggleNode = !this.outline.Navigate(((OutlineNodeInfo) nodeAt.Tag).OutlineNode);
                }
                if (toggleNode)
                {
                    nodeAt.Toggle();
                }
            }
        }

        private void OnRefreshRequested(object sender, EventArgs e)
        {
            this.RefreshTree(false);
        }

        /// <summary>
        /// System.Threading.Timer calls back on a thread-pool thread, so the tick stops the timer
        /// and posts the refresh to the UI thread rather than touching the tree itself.
        /// </summary>
        private void OnTimerTick(object state)
        {
            if (this.updatePending)
            {
                this.updateTimer.Change(-1, -1);
                ServiceManager.MarshalingControl.BeginInvoke(new EventHandler(this.OnRefreshRequested));
            }
            // A tick with nothing pending only clears the flag and leaves the timer running.
            this.updatePending = false;
        }

        private void RefreshTree(bool force)
        {
            ToolWindowControl parent = base.Parent as ToolWindowControl;
            // Unless forced, a control that cannot take focus, or that sits in an off-screen tool
            // window, defers the work to the next paint.
            if ((!base.CanFocus || ((parent != null) && !parent.IsOnScreen)) && !force)
            {
                this.refreshOnPaint = true;
            }
            else if ((this.outline != null) && (this.outline.Root != null))
            {
                base.BeginUpdate();
                try
                {
                    IOutlineNode node = this.outline.Root;
                    // An empty root clears the tree. A single top node is then reused or created,
                    // so Nodes[0] stands for the outline root from here on.
                    if (!node.HasChildren)
                    {
                        base.Nodes.Clear();
                    }
                    if (base.Nodes.Count == 0)
                    {
                        base.Nodes.Add(new Node());
                    }
                    Node node2 = base.Nodes[0];
                    node2.Tag = new OutlineNodeInfo(node);
                    node2.Text = node.Text;
                    node2.ImageIndex = node2.SelectedImageIndex = node.ImageIndex;
                    if (node.HasChildren)
                    {
                        int num = 0;
                        // A null parent makes UpdateChildren merge into Nodes[0], starting the
                        // cursor at 0.
                        this.UpdateChildren(node, null, ref num, true);
                        if (node2.Nodes != null)
                        {
                            // Drops the top node's children that no outline child matched, and
                            // resets Matched on the survivors.
                            this.RemoveUnmatchedNodes(node2);
                        }
                        node2.Expand();
                    }
                }
                finally
                {
                    base.EndUpdate();
                    // Runs even if the update throws, but not when the refresh was deferred to
                    // paint.
                    this.needsRefresh = false;
                }
            }
        }

        /// <summary>
        /// Resolves the parent's tree node recursively, then scans its children by reference. If no
        /// child matches, the parent's node is returned; a node with no parent maps to the top node
        /// Nodes[0].
        /// </summary>
        private Node FindNode(IOutlineNode outlineNode)
        {
            Node node;
            if (outlineNode.Parent != null)
            {
                node = this.FindNode(outlineNode.Parent);
                if (node != null)
                {
                    foreach (Node node2 in node.Nodes)
                    {
                        if (((OutlineNodeInfo) node2.Tag).OutlineNode == outlineNode)
                        {
                            return node2;
                        }
                    }
                    return node;
                }
            }
            return base.Nodes[0];
        }

        /// <summary>
        /// Merges the visible children of outlineNode into parentNode in order, with position as a
        /// cursor. For each child, tree nodes from the cursor on are tested with Equals, and each
        /// tested node's Matched is set to the result. The first match is updated in place and
        /// recursed into, and the cursor moves past it; with no match, a new node is inserted at
        /// the cursor. Example: tree [A,B,C] and outline [A,C] match A at 0, then test B (false)
        /// and C at 2, leaving B for RemoveUnmatchedNodes.
        /// </summary>
        private void UpdateChildren(IOutlineNode outlineNode, Node parentNode, ref int position, bool recursive)
        {
            if (!outlineNode.HasChildren)
            {
                // A childless outline node empties its tree node's children, except under the top
                // node, which is left as is.
                if (parentNode != base.Nodes[0])
                {
                    parentNode.Nodes.Clear();
                }
            }
            else
            {
                if (parentNode == null)
                {
                    parentNode = base.Nodes[0];
                }
                // Remembers the index of the selection when it is a direct child of parentNode, so
                // that it can be restored after the merge.
                Node selectedNode = base.SelectedNode;
                int index = -1;
                if ((selectedNode != null) && (selectedNode.Parent == parentNode))
                {
                    index = selectedNode.Index;
                }
                foreach (IOutlineNode childOutlineNode in outlineNode.Nodes)
                {
                    if (childOutlineNode.Visible)
                    {
                        bool found = false;
                        for (int i = position; i < parentNode.Nodes.Count; i++)
                        {
                            Node treeNode = parentNode.Nodes[i];
                            OutlineNodeInfo info = (OutlineNodeInfo) treeNode.Tag;
                            info.Matched = childOutlineNode.Equals(info.OutlineNode);
                            treeNode.Tag = info;
                            if (info.Matched)
                            {
                                info.OutlineNode = childOutlineNode;
                                treeNode.Tag = info;
                                treeNode.ImageIndex = treeNode.SelectedImageIndex = info.OutlineNode.ImageIndex;
                                treeNode.Text = info.OutlineNode.Text;
                                int childPosition = 0;
                                this.UpdateChildren(childOutlineNode, treeNode, ref childPosition, true);
                                if (treeNode.Nodes != null)
                                {
                                    this.RemoveUnmatchedNodes(treeNode);
                                }
                                found = true;
                                position = i + 1;
                                break;
                            }
                        }
                        if (!found)
                        {
                            this.AddNode(childOutlineNode, parentNode, ref position);
                        }
                    }
                }
                // If the selected node changed during the merge, the child at the saved index is
                // selected, or the last child if the list is now shorter.
                if (index >= 0)
                {
                    if (selectedNode != base.SelectedNode)
                    {
                        int nodeCount = parentNode.Nodes.Count;
                        if (index < nodeCount)
                        {
                            base.SelectedNode = parentNode.Nodes[index];
                        }
                        else if (nodeCount > 0)
                        {
                            base.SelectedNode = parentNode.Nodes[nodeCount - 1];
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates a tree node at position, appending when position is at or past the end. It
        /// builds the visible descendants recursively and then advances position by one.
        /// </summary>
        private void AddNode(IOutlineNode outlineNode, Node parentNode, ref int position)
        {
            if (parentNode == null)
            {
                parentNode = base.Nodes[0];
            }
            Node node = new Node(outlineNode.Text);
            node.ImageIndex = node.SelectedImageIndex = outlineNode.ImageIndex;
            node.Tag = new OutlineNodeInfo(outlineNode);
            if (position >= parentNode.Nodes.Count)
            {
                parentNode.Nodes.Add(node);
            }
            else
            {
                parentNode.Nodes.Insert(position, node);
            }
            if (outlineNode.HasChildren)
            {
                // The child cursor is raised before each call, and AddNode raises it again. On the
                // new, empty node this gives 1, 3, 5…, which always exceed the child count, so
                // children are appended in outline order.
                int index = 0;
                foreach (IOutlineNode node2 in outlineNode.Nodes)
                {
                    if (node2.Visible)
                    {
                        index++;
                        this.AddNode(node2, node, ref index);
                    }
                }
                // New nodes start with Matched set, so this keeps all of them and resets their
                // flags to false for the next merge.
                this.RemoveUnmatchedNodes(node);
            }
            position++;
        }

        /// <summary>
        /// After UpdateTree, the next change refreshes once right away: it is posted through the
        /// marshaling control under Visual Studio and called directly otherwise. Any other delayed
        /// change arms the timer unless a refresh is already pending. A change that is not delayed
        /// only marks needsRefresh.
        /// </summary>
        private void OnOutlineChanged(IOutlineNode node, bool delayed)
        {
            this.needsRefresh = true;
            if (this.updateRequested)
            {
                this.updateRequested = false;
                if (ServiceManager.Shell.IdeType == IdeType.VisualStudio)
                {
                    ServiceManager.MarshalingControl.BeginInvoke(new EventHandler(this.OnRefreshRequested));
                }
                else
                {
                    this.RefreshTree(false);
                }
            }
            else if (delayed && !this.updatePending)
            {
                this.updatePending = true;
                // Timer.Change takes milliseconds, so this fires after 2000 ms and repeats every
                // 2000 ms until a tick stops it.
                this.updateTimer.Change(0x7d0, 0x7d0);
            }
        }

        private void RemoveUnmatchedNodes(Node parentNode)
        {
            // Walks backward so that removing a node does not shift indexes still to be visited.
            for (int i = parentNode.Nodes.Count - 1; i >= 0; i--)
            {
                OutlineNodeInfo tag = (OutlineNodeInfo) parentNode.Nodes[i].Tag;
                if (!tag.Matched)
                {
                    parentNode.Nodes[i].Remove();
                }
                else
                {
                    // Survivors get Matched reset so that the next merge starts from false and
                    // only re-matched nodes are kept.
                    tag.Matched = false;
                    parentNode.Nodes[i].Tag = tag;
                }
            }
        }

        private void OnOutlineChanging(IOutlineNode node)
        {
            // Cancels a pending timer refresh; the next tick then only clears the flag.
            this.updatePending = false;
        }

        public void RecreateHandle()
        {
            // Makes the base control's RecreateHandle callable from outside.
            base.RecreateHandle();
        }

        public override void OnAfterSelect(Node node)
        {
            // Only selections made while the tree has focus are sent to the outline, so selection
            // set in code while the control is unfocused is not echoed back.
            if (base.Focused && (node.Tag != null))
            {
                this.outline.Synchronize(((OutlineNodeInfo) node.Tag).OutlineNode);
            }
            base.OnAfterSelect(node);
        }

        protected override void OnDoubleClick(EventArgs e)
        {
            base.OnDoubleClick(e);
            this.NavigateToNodeUnderMouse();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.KeyCode == Keys.Return)
            {
                this.NavigateToNode(base.SelectedNode);
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // Selects the node under the cursor on any mouse button press, before a double-click
            // or context action uses the selection.
            Node nodeAt = base.GetNodeAt(e.X, e.Y);
            if (nodeAt != null)
            {
                base.SelectedNode = nodeAt;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            try
            {
                // The deferred refresh runs only when part of the control is really being painted.
                // Exceptions go to the shell's handler so that base painting still happens.
                if (this.refreshOnPaint && !e.Graphics.IsVisibleClipEmpty)
                {
                    this.refreshOnPaint = false;
                    this.RefreshTree(false);
                }
            }
            catch (Exception exception)
            {
                ServiceManager.HandleException(this, exception);
            }
            base.OnPaint(e);
        }

        /// <summary>
        /// Selects the tree node for the outline's active node; FindNode falls back to the nearest
        /// found ancestor or to the top node.
        /// </summary>
        public void SynchronizeDocumentOutline()
        {
            if (this.outline != null)
            {
                IOutlineNode activeNode = this.outline.ActiveNode;
                Node node2 = this.FindNode(activeNode);
                if (node2 != null)
                {
                    base.SelectedNode = node2;
                }
            }
        }

        public void UpdateTree()
        {
            // Forces an immediate rebuild only if a change was seen since the last refresh,
            // stopping the timer first so that a pending tick does not refresh again.
            if (this.needsRefresh)
            {
                this.updateTimer.Change(-1, -1);
                this.RefreshTree(true);
            }
            // Set whether or not a rebuild happened, so that the next outline change refreshes
            // without waiting.
            this.updateRequested = true;
        }

        /// <summary>
        /// Tag stored on each tree node. Matched decides whether RemoveUnmatchedNodes keeps or
        /// drops the node, and starts true so that newly added nodes survive their first pass.
        /// </summary>
        private class OutlineNodeInfo
        {
            public IOutlineNode OutlineNode;
            public bool Matched;

            public OutlineNodeInfo(IOutlineNode outlineNode)
            {
                this.OutlineNode = outlineNode;
                this.Matched = true;
            }
        }
    }
}
