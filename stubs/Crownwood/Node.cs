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
          return new NodeCollection(Parent.Nodes);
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
  }
}
