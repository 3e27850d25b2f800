// Stand-in for Crownwood.DotNetMagic.Controls.TreeControl (Crownwood DotNetMagic): a WinForms TreeView
// whose node text is drawn and measured by a node view controller (ViewController, a DefaultNodeVC),
// and which tracks the hot, drag-over, focused and label-edited nodes.
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Crownwood.DotNetMagic.Controls
{
  public class TreeControl : TreeView
  {
    private DefaultNodeVC viewController = new DefaultNodeVC();
    private Node hotNode;
    private Node dragOverNode;
    private Node labelEditNode;

    private readonly List<Node> selectedNodes = new List<Node>();
    private readonly ToolTip nodeToolTip = new ToolTip();
    private bool selectingInternally;
    private CheckStates checkStates;

    public TreeControl()
    {
      DrawMode = TreeViewDrawMode.OwnerDrawText;
      HideSelection = false;
      ImageGapLeft = 2;
      ImageGapRight = 2;
      CheckGapLeft = 2;
      CheckGapRight = 2;
      SelectedForeColor = SystemColors.HighlightText;
      HotForeColor = Color.Empty;
      HotFontStyle = FontStyle.Underline;
      SelectedFontStyle = FontStyle.Regular;
    }

    /// <summary>The controller that draws and measures the nodes.</summary>
    public DefaultNodeVC ViewController
    {
      get { return viewController; }
      set
      {
        viewController = value ?? new DefaultNodeVC();
        CalculateAllNodes();
        InvalidateNodeDrawing();
      }
    }

    /// <summary>Images the view controller draws itself when the tree has no ImageList.</summary>
    public ImageList NodeImages { get; set; }

    /// <summary>Whether the view controller draws check boxes when the native ones are off.</summary>
    public bool DrawCheckBoxes { get; set; }

    public int ImageGapLeft { get; set; }

    public int ImageGapRight { get; set; }

    public int CheckGapLeft { get; set; }

    public int CheckGapRight { get; set; }

    public Color SelectedForeColor { get; set; }

    public Color HotForeColor { get; set; }

    /// <summary>The back colour of the selected node while the tree has no focus (Empty: the tree's).</summary>
    public Color SelectedNoFocusBackColor { get; set; }

    /// <summary>The part of the node space shown in the client area (node bounds are in client coordinates here, so it starts at 0, 0).</summary>
    public Rectangle ClipRectangle
    {
      get { return new Rectangle(Point.Empty, ClientSize); }
    }

    public bool UseHotFontStyle { get; set; }

    public FontStyle HotFontStyle { get; set; }

    public bool UseSelectedFontStyle { get; set; }

    public FontStyle SelectedFontStyle { get; set; }

    /// <summary>Whether node backgrounds reach the right edge of the drawing area.</summary>
    public bool ExtendToRight { get; set; }

    /// <summary>The node under the mouse.</summary>
    public Node HotNode
    {
      get { return hotNode; }
    }

    /// <summary>The node a drag is over.</summary>
    public Node DragOverNode
    {
      get { return dragOverNode; }
    }

    /// <summary>The node that has the focus (the selected node); setting it selects that node alone.</summary>
    public Node FocusNode
    {
      get { return SelectedNode as Node; }
      set
      {
        if (value != null)
          SelectNode(value, false, false);
        else
        {
          ClearSelection();
          selectingInternally = true;
          try { SelectedNode = null; }
          finally { selectingInternally = false; }
        }
      }
    }

    /// <summary>The node that has the focus, read as Node.</summary>
    public new Node SelectedNode
    {
      get { return base.SelectedNode as Node; }
      set { base.SelectedNode = value; }
    }

    /// <summary>The node at a point in client coordinates, or null.</summary>
    public new Node GetNodeAt(int x, int y)
    {
      return GetNodeAt(new Point(x, y));
    }

    public new Node GetNodeAt(Point pt)
    {
      return base.GetNodeAt(pt) as Node;
    }

    /// <summary>The tree's root nodes, read as Node.</summary>
    public new NodeCollection Nodes
    {
      get { return new NodeCollection(base.Nodes, null); }
    }

    /// <summary>Whether one node or several can be selected (Ctrl+click adds a node, Shift+click a range).</summary>
    public SelectMode SelectMode { get; set; } = SelectMode.Single;

    /// <summary>The selected nodes, in the order they were selected.</summary>
    public SelectedNodeCollection SelectedNodes
    {
      get
      {
        selectedNodes.RemoveAll(n => n.TreeView != this);
        return new SelectedNodeCollection(new List<Node>(selectedNodes));
      }
    }

    /// <summary>How the nodes show check boxes; any but None turns the tree's check boxes on.</summary>
    public CheckStates CheckStates
    {
      get { return checkStates; }
      set
      {
        checkStates = value;
        CheckBoxes = value != CheckStates.None;
      }
    }

    /// <summary>Where the expand boxes are drawn (the native tree draws them everywhere or nowhere).</summary>
    public LineBoxVisibility BoxVisibility
    {
      get { return ShowPlusMinus ? LineBoxVisibility.Everywhere : LineBoxVisibility.Nowhere; }
      set { ShowPlusMinus = value != LineBoxVisibility.Nowhere; }
    }

    private readonly Indent borderIndent = new Indent();

    /// <summary>The space between the border and the nodes.</summary>
    public Indent BorderIndent
    {
      get { return borderIndent; }
    }

    /// <summary>Where the lines between nodes are drawn (the native tree draws them everywhere or nowhere).</summary>
    public LineBoxVisibility LineVisibility
    {
      get { return !ShowLines ? LineBoxVisibility.Nowhere : ShowRootLines ? LineBoxVisibility.Everywhere : LineBoxVisibility.OnlyBelowRoot; }
      set
      {
        ShowLines = value != LineBoxVisibility.Nowhere;
        ShowRootLines = value == LineBoxVisibility.Everywhere || value == LineBoxVisibility.OnlyAtRoot;
      }
    }

    /// <summary>Whether a click on a selected node starts editing its label.</summary>
    public bool AutoEdit
    {
      get { return LabelEdit; }
      set { LabelEdit = value; }
    }

    /// <summary>Whether the user may expand and collapse nodes (by mouse or keyboard).</summary>
    public bool CanUserExpandCollapse { get; set; } = true;

    /// <summary>What a double click on a node does to its expansion.</summary>
    public ClickExpandAction DoubleClickExpand { get; set; } = ClickExpandAction.Toggle;

    /// <summary>The background of a selected node.</summary>
    public Color SelectedBackColor { get; set; } = SystemColors.Highlight;

    /// <summary>Lines scrolled by one notch of the mouse wheel.</summary>
    public int MouseWheelUnits { get; set; } = 3;

    /// <summary>Whether a collapsed node expands while a drag rests over it.</summary>
    public bool ExpandOnDragHover { get; set; }

    /// <summary>Whether EnsureDisplayed leaves the horizontal scroll position as it is.</summary>
    public bool IgnoreEnsureDisplayedH { get; set; }

    /// <summary>The number of selected nodes.</summary>
    public int SelectedCount
    {
      get { return SelectedNodes.Count; }
    }

    /// <summary>The background of the node under the mouse (Empty: the tree's background).</summary>
    public Color HotBackColor { get; set; }

    private TreeBorderStyle treeBorderStyle = TreeBorderStyle.Theme;

    /// <summary>The tree's border: None has none, the 3D styles a sunken one, the others a single line.</summary>
    public new TreeBorderStyle BorderStyle
    {
      get { return treeBorderStyle; }
      set
      {
        treeBorderStyle = value;
        base.BorderStyle = value == TreeBorderStyle.None ? System.Windows.Forms.BorderStyle.None
          : value.ToString().EndsWith("3D") ? System.Windows.Forms.BorderStyle.Fixed3D : System.Windows.Forms.BorderStyle.FixedSingle;
      }
    }

    /// <summary>Raised after a node loses the selection.</summary>
    public event NodeEventHandler AfterDeselect;

    /// <summary>Adds the node to the selection (with SelectMode.Multiple; otherwise it is selected alone).</summary>
    public void SelectNode(Node node)
    {
      SelectNode(node, false, true);
    }

    /// <summary>Takes the node out of the selection; scrolls it into view when asked.</summary>
    public void DeselectNode(Node node, bool ensureDisplayed)
    {
      if (node == null || !selectedNodes.Remove(node))
        return;
      if (ensureDisplayed)
        EnsureDisplayed(node);
      InvalidateNodeDrawing();
      OnAfterDeselect(node);
      OnAfterSelectionChanged();
    }

    /// <summary>Scrolls the node into view (its parents expanded); the flags say whether the view may scroll sideways and up as well.</summary>
    public void EnsureDisplayed(Node node, bool horizontal, bool vertical)
    {
      EnsureDisplayed(node);
    }

    public bool IsNodeSelected(Node node)
    {
      return selectedNodes.Contains(node);
    }

    /// <summary>Selects a node, alone or added to the selection, and scrolls it into view when asked.</summary>
    public void SelectNode(Node node, bool ensureDisplayed, bool addToSelection)
    {
      if (node == null)
        return;
      if (!addToSelection || SelectMode != SelectMode.Multiple)
        ClearSelection(node);
      if (!selectedNodes.Contains(node))
        selectedNodes.Add(node);
      selectingInternally = true;
      try { SelectedNode = node; }
      finally { selectingInternally = false; }
      if (ensureDisplayed)
        EnsureDisplayed(node);
      InvalidateNodeDrawing();
      OnAfterSelect(node);
      AfterSelect?.Invoke(this, new NodeEventArgs(node));
      OnAfterSelectionChanged();
    }

    /// <summary>Takes every node out of the selection.</summary>
    public void DeselectAll()
    {
      if (selectedNodes.Count == 0)
        return;
      ClearSelection();
      OnAfterSelectionChanged();
    }

    /// <summary>Takes every node out of the selection without telling of the change as a whole.</summary>
    public void ClearSelection()
    {
      ClearSelection(null);
    }

    private void ClearSelection(Node keep)
    {
      foreach (Node n in selectedNodes.ToArray())
      {
        if (n == keep)
          continue;
        selectedNodes.Remove(n);
        OnAfterDeselect(n);
      }
      InvalidateNodeDrawing();
    }

    /// <summary>The node shown at a height in client coordinates, or null.</summary>
    public Node FindDisplayNodeFromY(int y)
    {
      return GetNodeAt(y);
    }

    /// <summary>The node shown at a height in client coordinates, or null.</summary>
    public Node GetNodeAt(int y)
    {
      for (Node n = GetFirstNode(); n != null; n = n.NextDisplayedNode)
        if (n.Bounds.Top <= y && y < n.Bounds.Bottom)
          return n;
      return null;
    }

    /// <summary>The first node shown, or null.</summary>
    public Node GetFirstNode()
    {
      foreach (Node n in Nodes)
        if (n.Visible)
          return n;
      return null;
    }

    public Node GetEditingNode()
    {
      return LabelEditNode;
    }

    /// <summary>Ends the label edit under way, keeping or dropping the new text.</summary>
    public void StopLabelEdit(bool cancel)
    {
      if (labelEditNode != null)
        labelEditNode.EndEdit(cancel);
    }

    public Point NodePointToClient(Point pt)
    {
      return pt;
    }

    public Rectangle GetDisplayBounds()
    {
      return ClientRectangle;
    }

    /// <summary>Scrolls the node into view, its parents expanded.</summary>
    public void EnsureDisplayed(Node node)
    {
      node?.EnsureVisible();
    }

    /// <summary>Scrolls so that the node is the first one shown.</summary>
    public void SetTopNode(Node node, bool ensureDisplayed, bool select)
    {
      if (node == null)
        return;
      TopNode = node;
      if (select)
        SelectNode(node, ensureDisplayed, false);
    }

    /// <summary>Hides the tool tip of a node, if one is shown.</summary>
    public void HideToolTip(bool immediately)
    {
      nodeToolTip.Hide(this);
    }

    protected override void OnNodeMouseHover(TreeNodeMouseHoverEventArgs e)
    {
      base.OnNodeMouseHover(e);
      string text = (e.Node as Node)?.TooltipProvider?.Invoke();
      if (!string.IsNullOrEmpty(text))
        nodeToolTip.Show(text, this, e.Node.Bounds.Left, e.Node.Bounds.Bottom + 2);
      else
        nodeToolTip.Hide(this);
    }

    /// <summary>The node whose label is being edited, or null.</summary>
    public Node LabelEditNode
    {
      get { return labelEditNode; }
    }

    /// <summary>The area nodes are drawn in, in client coordinates.</summary>
    public Rectangle DrawRectangle
    {
      get { return ClientRectangle; }
    }

    /// <summary>Node bounds are the native tree's client coordinates, so node space is client space.</summary>
    public Point ClientToNodeSpace(Point pt)
    {
      return pt;
    }

    /// <summary>Measures every node again through the view controller.</summary>
    public void CalculateAllNodes()
    {
      if (!IsHandleCreated)
        return;
      using (Graphics g = CreateGraphics())
        Calculate(base.Nodes, g);
    }

    private void Calculate(TreeNodeCollection nodes, Graphics g)
    {
      foreach (TreeNode n in nodes)
      {
        Node node = n as Node;
        if (node != null)
        {
          node.Cache.InvalidateSize();
          viewController.MeasureSize(this, node, g);
        }
        Calculate(n.Nodes, g);
      }
    }

    /// <summary>Draws all nodes again.</summary>
    public void InvalidateNodeDrawing()
    {
      Invalidate();
    }

    /// <summary>Called after a node is selected, with the selected node.</summary>
    public virtual void OnAfterSelect(Node node)
    {
    }

    /// <summary>Called after a node loses the selection, with the node; raises AfterDeselect.</summary>
    public virtual void OnAfterDeselect(Node node)
    {
      AfterDeselect?.Invoke(this, new NodeEventArgs(node));
    }

    /// <summary>Called after the selection changed.</summary>
    public virtual void OnAfterSelectionChanged()
    {
    }

    /// <summary>Called before a node expands; false keeps it collapsed.</summary>
    public virtual bool OnBeforeExpand(Node node)
    {
      return true;
    }

    /// <summary>Called when a drag of a node starts; a handler of NodeDrag or an override may cancel it.</summary>
    protected virtual void StartDrag(StartDragEventArgs args)
    {
      NodeDrag?.Invoke(this, args);
      if (!args.Cancel && args.Object != null)
        DoDragDrop(args.Object, DragDropEffects.All);
    }

    public new event NodeEventHandler AfterSelect;

    public new event NodeEventHandler AfterCheck;

    public new event NodeEventHandler AfterExpand;

    public new event NodeEventHandler AfterCollapse;

    public new event CancelNodeEventHandler BeforeSelect;

    public new event CancelNodeEventHandler BeforeCheck;

    public new event CancelNodeEventHandler BeforeExpand;

    public new event CancelNodeEventHandler BeforeCollapse;

    public new event LabelEditEventHandler BeforeLabelEdit;

    public new event LabelEditEventHandler AfterLabelEdit;

    /// <summary>Raised when a drag of a node starts.</summary>
    public event StartDragEventHandler NodeDrag;

    protected override void OnItemDrag(ItemDragEventArgs e)
    {
      base.OnItemDrag(e);
      StartDrag(new StartDragEventArgs(e.Item));
    }

    protected override void OnBeforeSelect(TreeViewCancelEventArgs e)
    {
      base.OnBeforeSelect(e);
      e.Cancel = e.Cancel || RaiseCancel(BeforeSelect, e.Node);
    }

    protected override void OnBeforeCheck(TreeViewCancelEventArgs e)
    {
      base.OnBeforeCheck(e);
      e.Cancel = e.Cancel || RaiseCancel(BeforeCheck, e.Node);
    }

    protected override void OnBeforeExpand(TreeViewCancelEventArgs e)
    {
      base.OnBeforeExpand(e);
      if (!CanUserExpandCollapse && e.Action != TreeViewAction.Unknown && e.Action != TreeViewAction.Expand)
        e.Cancel = true;
      e.Cancel = e.Cancel || !OnBeforeExpand(e.Node as Node) || RaiseCancel(BeforeExpand, e.Node);
    }

    protected override void OnBeforeCollapse(TreeViewCancelEventArgs e)
    {
      base.OnBeforeCollapse(e);
      if (!CanUserExpandCollapse && e.Action != TreeViewAction.Unknown && e.Action != TreeViewAction.Collapse)
        e.Cancel = true;
      e.Cancel = e.Cancel || RaiseCancel(BeforeCollapse, e.Node);
    }

    protected override void OnAfterExpand(TreeViewEventArgs e)
    {
      base.OnAfterExpand(e);
      AfterExpand?.Invoke(this, new NodeEventArgs(e.Node as Node));
    }

    protected override void OnAfterCollapse(TreeViewEventArgs e)
    {
      base.OnAfterCollapse(e);
      AfterCollapse?.Invoke(this, new NodeEventArgs(e.Node as Node));
    }

    private bool RaiseCancel(CancelNodeEventHandler handler, TreeNode node)
    {
      if (handler == null)
        return false;
      CancelNodeEventArgs args = new CancelNodeEventArgs(node as Node);
      handler(this, args);
      return args.Cancel;
    }

    /// <summary>Called after a node's check box changes, with the node.</summary>
    public virtual void OnAfterCheck(Node node)
    {
    }

    /// <summary>Called after the tree is scrolled sideways.</summary>
    protected virtual void OnHorzValueChanged(object sender, System.EventArgs e)
    {
    }

    /// <summary>Called after the tree is scrolled up or down.</summary>
    protected virtual void OnVertValueChanged(object sender, System.EventArgs e)
    {
    }

    protected override void OnAfterSelect(TreeViewEventArgs e)
    {
      if (!selectingInternally && e.Node is Node clicked)
      {
        if (SelectMode == SelectMode.Multiple && (ModifierKeys & Keys.Control) != 0)
        {
          if (!selectedNodes.Contains(clicked))
            selectedNodes.Add(clicked);
        }
        else
          ClearSelection(clicked);
        if (!selectedNodes.Contains(clicked))
          selectedNodes.Add(clicked);
        InvalidateNodeDrawing();
      }
      else if (selectingInternally)
      {
        base.OnAfterSelect(e);
        return;
      }
      base.OnAfterSelect(e);
      OnAfterSelect(e.Node as Node);
      AfterSelect?.Invoke(this, new NodeEventArgs(e.Node as Node));
      OnAfterSelectionChanged();
    }

    protected override void OnAfterCheck(TreeViewEventArgs e)
    {
      base.OnAfterCheck(e);
      (e.Node as Node)?.NotifyCheckState(e.Action != TreeViewAction.Unknown);
      OnAfterCheck(e.Node as Node);
      AfterCheck?.Invoke(this, new NodeEventArgs(e.Node as Node));
    }

    protected override void WndProc(ref Message m)
    {
      base.WndProc(ref m);
      const int WM_HSCROLL = 0x114;
      const int WM_VSCROLL = 0x115;
      const int WM_MOUSEWHEEL = 0x20A;
      if (m.Msg == WM_HSCROLL)
        OnHorzValueChanged(this, System.EventArgs.Empty);
      else if (m.Msg == WM_VSCROLL || m.Msg == WM_MOUSEWHEEL)
        OnVertValueChanged(this, System.EventArgs.Empty);
    }

    protected override void OnDrawNode(DrawTreeNodeEventArgs e)
    {
      Node node = e.Node as Node;
      if (node == null || e.Bounds.IsEmpty)
      {
        e.DrawDefault = true;
        base.OnDrawNode(e);
        return;
      }
      if (!node.Visible)
        return;
      if (!node.Cache.IsSizeValid)
        viewController.MeasureSize(this, node, e.Graphics);
      Rectangle bounds = e.Bounds;
      if (node.Cache.Size.Width > bounds.Width)
        bounds.Width = node.Cache.Size.Width;
      node.Cache.Bounds = bounds;
      node.Cache.MaxBounds = new Rectangle(bounds.X, bounds.Y, System.Math.Max(ClientSize.Width - bounds.X, bounds.Width), bounds.Height);
      viewController.Draw(this, node, e.Graphics, e.Bounds, 0, 0);
      base.OnDrawNode(e);
    }

    /// <summary>A left press on a node's row selects the node as the press comes in (Mono's tree selects it only when the button goes up).</summary>
    protected override void OnMouseDown(MouseEventArgs e)
    {
      Node node = e.Button == MouseButtons.Left ? GetNodeAt(e.Location) : null;
      if (node != null && node != SelectedNode)
        SelectedNode = node;
      base.OnMouseDown(e);
    }

    protected override void OnMouseMove(MouseEventArgs e)
    {
      base.OnMouseMove(e);
      SetHotNode(GetNodeAt(e.Location) as Node);
    }

    protected override void OnMouseLeave(System.EventArgs e)
    {
      base.OnMouseLeave(e);
      SetHotNode(null);
    }

    private void SetHotNode(Node node)
    {
      if (hotNode == node)
        return;
      hotNode = node;
      InvalidateNodeDrawing();
    }

    protected override void OnDragOver(DragEventArgs e)
    {
      base.OnDragOver(e);
      Node node = GetNodeAt(PointToClient(new Point(e.X, e.Y))) as Node;
      if (ExpandOnDragHover && node != null && !node.IsExpanded && node.GetNodeCount(false) > 0)
        node.Expand();
      if (dragOverNode != node)
      {
        dragOverNode = node;
        InvalidateNodeDrawing();
      }
    }

    protected override void OnDragLeave(System.EventArgs e)
    {
      base.OnDragLeave(e);
      dragOverNode = null;
      InvalidateNodeDrawing();
    }

    protected override void OnDragDrop(DragEventArgs e)
    {
      base.OnDragDrop(e);
      dragOverNode = null;
      InvalidateNodeDrawing();
    }

    protected override void OnBeforeLabelEdit(NodeLabelEditEventArgs e)
    {
      base.OnBeforeLabelEdit(e);
      if (!e.CancelEdit && BeforeLabelEdit != null)
      {
        LabelEditEventArgs args = new LabelEditEventArgs { Node = e.Node as Node, Label = e.Label };
        BeforeLabelEdit(this, args);
        e.CancelEdit = args.Cancel;
      }
      if (!e.CancelEdit)
        labelEditNode = e.Node as Node;
    }

    protected override void OnAfterLabelEdit(NodeLabelEditEventArgs e)
    {
      base.OnAfterLabelEdit(e);
      if (!e.CancelEdit && AfterLabelEdit != null)
      {
        LabelEditEventArgs args = new LabelEditEventArgs { Node = e.Node as Node, Label = e.Label };
        AfterLabelEdit(this, args);
        e.CancelEdit = args.Cancel;
      }
      Node node = e.Node as Node;
      labelEditNode = null;
      if (node != null && !e.CancelEdit && e.Label != null)
      {
        node.Text = e.Label;
        viewController.AfterLabelEdit(this, node);
      }
    }
  }
}
