using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Devart.Shell
{
  /// <summary>
  /// A tree of <see cref="TreeModelObject{T}"/> nodes that a derived model builds (on a worker task
  /// given to <see cref="LoadGradually"/>) and a tree control shows.
  /// </summary>
  public abstract class TreeDataModel<T> : ITreeDataModel, IEnumerable<T>, IDisposable where T : TreeModelObject<T>
  {
    private readonly List<T> roots = new List<T>();

    /// <summary>Raised when a load has ended, on the thread that started it where that thread has a synchronization context (the UI thread).</summary>
    public event EventHandler StructureChanged;

    /// <summary>Removes every node.</summary>
    protected void Clear()
    {
      roots.Clear();
    }

    /// <summary>Adds the nodes at the top of the tree.</summary>
    protected void Add(params T[] nodes)
    {
      foreach (T node in nodes)
      {
        node.Parent = null;
        roots.Add(node);
      }
    }

    /// <summary>Adds the child under the parent.</summary>
    protected void Add(T parent, T child)
    {
      parent.AddChild(child);
    }

    /// <summary>
    /// Raises StructureChanged once the task that builds the nodes has ended; a task that failed
    /// is traced and leaves the tree as it was shown.
    /// </summary>
    protected void LoadGradually(Task task)
    {
      TaskScheduler scheduler = SynchronizationContext.Current != null ? TaskScheduler.FromCurrentSynchronizationContext() : TaskScheduler.Default;
      task.ContinueWith(t =>
      {
        if (t.IsFaulted)
          Devart.Shell.Common.Tracer.WriteException(t.Exception.GetBaseException());
        else
          StructureChanged?.Invoke(this, EventArgs.Empty);
      }, scheduler);
    }

    public IEnumerable GetChildren(object node)
    {
      return (T)node;
    }

    public bool IsExpanded(object node)
    {
      return ((T)node).Expanded;
    }

    public IEnumerator<T> GetEnumerator()
    {
      return roots.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }

    public virtual void Dispose()
    {
      StructureChanged = null;
      roots.Clear();
    }
  }
}
