// Stand-in for Crownwood.DotNetMagic.Controls.SelectedNodeCollection (Crownwood DotNetMagic): the
// selected nodes of a TreeControl, in the order they were selected.
using System.Collections;
using System.Collections.Generic;

namespace Crownwood.DotNetMagic.Controls
{
  public class SelectedNodeCollection : IEnumerable<Node>, ICollection
  {
    void ICollection.CopyTo(System.Array array, int index)
    {
      ((ICollection)nodes).CopyTo(array, index);
    }

    bool ICollection.IsSynchronized
    {
      get { return false; }
    }

    object ICollection.SyncRoot
    {
      get { return this; }
    }

    private readonly List<Node> nodes;

    internal SelectedNodeCollection(List<Node> nodes)
    {
      this.nodes = nodes;
    }

    public int Count
    {
      get { return nodes.Count; }
    }

    public Node this[int index]
    {
      get { return nodes[index]; }
    }

    public bool Contains(Node node)
    {
      return nodes.Contains(node);
    }

    public IEnumerator<Node> GetEnumerator()
    {
      return nodes.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }
  }
}
