using System;
using System.Collections;

namespace Devart.Shell
{
  /// <summary>
  /// The tool windows of a UI context: shown when the context becomes active. Callers enumerate
  /// it; its implementers are collections (CollectionBase).
  /// </summary>
  public interface IToolWindowCollection : ICollection
  {
    IToolWindow this[int index] { get; }

    void Add(IToolWindow toolWindow);

    void Remove(IToolWindow toolWindow);

    bool Contains(IToolWindow toolWindow);

    /// <summary>The index of the tool window with the id, or -1.</summary>
    int IndexOf(Guid toolWindowID);
  }
}
