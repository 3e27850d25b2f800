// Stand-in for Crownwood.DotNetMagic.Controls.Node (Crownwood DotNetMagic): a tree node (a WinForms
// TreeNode) with its layout cache; Tag, NodeFont, ForeColor, IsSelected come from TreeNode.
using System.Drawing;
using System.Windows.Forms;

namespace Crownwood.DotNetMagic.Controls
{
  public class Node : TreeNode
  {
    private readonly NodeCache cache = new NodeCache();

    public Node()
    {
    }

    public Node(string text)
      : base(text)
    {
    }

    /// <summary>The node's measured size and drawn bounds.</summary>
    public NodeCache Cache
    {
      get { return cache; }
    }

    /// <summary>The collection that holds this node: its parent's nodes, or the tree's root nodes.</summary>
    public NodeCollection ParentNodes
    {
      get
      {
        if (Parent != null)
          return Parent.Nodes;
        if (TreeView != null)
          return new NodeCollection(TreeView.Nodes);
        return new NodeCollection(new TreeNode().Nodes);
      }
    }

    /// <summary>The tree control the node is in, or null.</summary>
    public TreeControl TreeControl
    {
      get { return TreeView as TreeControl; }
    }

    /// <summary>The font the node is drawn in: its own, else its tree's.</summary>
    public new Font NodeFont
    {
      get
      {
        if (base.NodeFont != null)
          return base.NodeFont;
        return TreeView != null ? TreeView.Font : Control.DefaultFont;
      }
      set { base.NodeFont = value; }
    }

    /// <summary>The colour the node's text is drawn in: its own, else its tree's.</summary>
    public new Color ForeColor
    {
      get
      {
        if (base.ForeColor != Color.Empty)
          return base.ForeColor;
        return TreeView != null ? TreeView.ForeColor : Control.DefaultForeColor;
      }
      set { base.ForeColor = value; }
    }
  
    private CheckState checkState;

    /// <summary>The node's children, read as Node.</summary>
    public new NodeCollection Nodes
    {
      get { return new NodeCollection(base.Nodes, this); }
    }

    /// <summary>The node's check box state; Checked and Unchecked are the native check box's.</summary>
    public CheckState CheckState
    {
      get { return checkState == CheckState.Mixed ? CheckState.Mixed : (Checked ? CheckState.Checked : CheckState.Unchecked); }
      set
      {
        checkState = value;
        bool check = value == CheckState.Checked;
        if (Checked != check)
          Checked = check;
        else
          TreeControl?.InvalidateNodeDrawing();
        NotifyCheckState(false);
      }
    }

    private CheckState raisedCheckState;

    /// <summary>Raised when the node's check state changes (set in code or clicked by the user).</summary>
    public event System.EventHandler CheckStateChanged;

    /// <summary>Raises CheckStateChanged once for each new state; a click by the user ends a mixed state.</summary>
    internal void NotifyCheckState(bool byUser)
    {
      if (byUser)
        checkState = Checked ? CheckState.Checked : CheckState.Unchecked;
      CheckState state = CheckState;
      if (state == raisedCheckState)
        return;
      raisedCheckState = state;
      CheckStateChanged?.Invoke(this, System.EventArgs.Empty);
    }

    /// <summary>How the node shows its check box (Inherit: as its tree).</summary>
    public NodeCheckStates CheckStates { get; set; } = NodeCheckStates.Inherit;

    /// <summary>Whether the node is shown; a hidden node is skipped by the displayed-node walk and its row is left blank.</summary>
    public bool Visible { get; set; } = true;

    /// <summary>The next node shown below this one, or null.</summary>
    public Node NextDisplayedNode
    {
      get
      {
        TreeNode n = NextVisibleNode;
        while (n != null && !(n is Node node && node.Visible))
          n = n.NextVisibleNode;
        return n as Node;
      }
    }

    /// <summary>The node shown above this one, or null.</summary>
    public Node PreviousDisplayedNode
    {
      get
      {
        TreeNode n = PrevVisibleNode;
        while (n != null && !(n is Node node && node.Visible))
          n = n.PrevVisibleNode;
        return n as Node;
      }
    }

    /// <summary>The view controller that draws the node: its tree's.</summary>
    public DefaultNodeVC VC
    {
      get { return TreeControl?.ViewController; }
    }

    public Image Image { get; set; }

    public Image SelectedImage { get; set; }

    /// <summary>Gives the node's tool tip text when the mouse rests on it (null: none).</summary>
    public System.Func<string> TooltipProvider { get; set; }

    public void ResetBackColor()
    {
      BackColor = Color.Empty;
    }

    public void ResetForeColor()
    {
      ForeColor = Color.Empty;
    }

    /// <summary>The node this node is a child of, or null for a root node.</summary>
    /// <summary>Whether the node's children are shown; setting it expands or collapses the node.</summary>
    public bool Expanded
    {
      get { return IsExpanded; }
      set
      {
        if (value)
          Expand();
        else
          Collapse();
      }
    }

    public new Node Parent
    {
      get { return base.Parent as Node; }
    }

    /// <summary>The next node of the same level, or null.</summary>
    public new Node NextNode
    {
      get { return base.NextNode as Node; }
    }

    /// <summary>Whether the node is among its tree's selected nodes.</summary>
    public new bool IsSelected
    {
      get
      {
        TreeControl tc = TreeControl;
        return tc != null ? tc.IsNodeSelected(this) : base.IsSelected;
      }
    }

    /// <summary>Takes this node out of its tree's selection.</summary>
    public void Deselect()
    {
      TreeControl tc = TreeControl;
      if (tc != null)
        tc.DeselectNode(this, false);
    }

    /// <summary>Selects this node alone.</summary>
    public void Select()
    {
      TreeControl tc = TreeControl;
      if (tc != null)
        tc.SelectNode(this, false, false);
    }

    /// <summary>Takes the node out of its tree and drops what it holds.</summary>
    public void Dispose()
    {
      if (TreeView != null || Parent != null)
        Remove();
      Tag = null;
      Image = null;
      SelectedImage = null;
    }
}
}
