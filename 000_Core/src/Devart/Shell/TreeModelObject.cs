using System.Collections;
using System.Collections.Generic;
using System.Threading;

namespace Devart.Shell
{
  /// <summary>
  /// A node of a <see cref="TreeDataModel{T}"/>: its parent, its children in the order they were
  /// added (enumerating the node gives them), and an ID unique in the process.
  /// </summary>
  public abstract class TreeModelObject<T> : IEnumerable<T> where T : TreeModelObject<T>
  {
    private static long lastId;
    private readonly List<T> children = new List<T>();

    /// <param name="expanded">Whether a tree shows the node's children when it shows the node.</param>
    protected TreeModelObject(bool expanded)
    {
      ID = Interlocked.Increment(ref lastId);
      Expanded = expanded;
    }

    public long ID { get; }

    public T Parent { get; protected internal set; }

    public bool Expanded { get; set; }

    internal void AddChild(T child)
    {
      child.Parent = (T)this;
      children.Add(child);
    }

    public IEnumerator<T> GetEnumerator()
    {
      return children.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }
  }
}
