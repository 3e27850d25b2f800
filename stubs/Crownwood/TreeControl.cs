// Stand-in for Crownwood.DotNetMagic.Controls.TreeControl (Crownwood DotNetMagic): a WinForms TreeView
// whose node text is drawn and measured by a node view controller (ViewController, a DefaultNodeVC),
// and which tracks the hot, drag-over, focused and label-edited nodes.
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

    /// <summary>The node that has the focus (the selected node).</summary>
    public Node FocusNode
    {
      get { return SelectedNode as Node; }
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
        Calculate(Nodes, g);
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
      base.OnAfterSelect(e);
      OnAfterSelect(e.Node as Node);
    }

    protected override void OnAfterCheck(TreeViewEventArgs e)
    {
      base.OnAfterCheck(e);
      OnAfterCheck(e.Node as Node);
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
      if (!e.CancelEdit)
        labelEditNode = e.Node as Node;
    }

    protected override void OnAfterLabelEdit(NodeLabelEditEventArgs e)
    {
      base.OnAfterLabelEdit(e);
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
