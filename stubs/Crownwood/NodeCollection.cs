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
