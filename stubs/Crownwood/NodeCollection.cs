// Stand-in for Crownwood.DotNetMagic.Controls.NodeCollection (Crownwood DotNetMagic): the nodes of one
// level, read as Node.
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Crownwood.DotNetMagic.Controls
{
  public class NodeCollection : IEnumerable<Node>
  {
    private readonly TreeNodeCollection nodes;

    public NodeCollection(TreeNodeCollection nodes)
    {
      this.nodes = nodes;
    }

    public NodeCollection(TreeNodeCollection nodes, Node parentNode)
    {
      this.nodes = nodes;
      ParentNode = parentNode;
    }

    /// <summary>The node these nodes are the children of; null for the tree's root nodes.</summary>
    public Node ParentNode { get; }

    /// <summary>How many of the nodes are shown (Visible).</summary>
    public int VisibleCount
    {
      get
      {
        int count = 0;
        foreach (Node node in this)
          if (node.Visible)
            count++;
        return count;
      }
    }

    /// <summary>The index of the last shown node, or -1.</summary>
    public int LastVisibleIndex
    {
      get
      {
        for (int i = nodes.Count - 1; i >= 0; i--)
          if (nodes[i] is Node node && node.Visible)
            return i;
        return -1;
      }
    }

    public void Insert(int index, Node node)
    {
      nodes.Insert(index, node);
    }

    public int IndexOf(Node node)
    {
      return nodes.IndexOf(node);
    }

    public int Count
    {
      get { return nodes.Count; }
    }

    public Node this[int index]
    {
      get { return nodes[index] as Node; }
    }

    public Node Add(Node node)
    {
      nodes.Add(node);
      return node;
    }

    public void Remove(Node node)
    {
      nodes.Remove(node);
    }

    public void Clear()
    {
      nodes.Clear();
    }

    public IEnumerator<Node> GetEnumerator()
    {
      foreach (TreeNode n in nodes)
      {
        Node node = n as Node;
        if (node != null)
          yield return node;
      }
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }
  }
}
