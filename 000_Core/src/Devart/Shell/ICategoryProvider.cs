using System;
using System.Collections.Generic;

namespace Devart.Shell
{
  /// <summary>The categories of one container (connections, documents...), and their changes.</summary>
  public interface ICategoryProvider
  {
    event EventHandler<EventArgs<ICategory>> CategoryAdded;

    event EventHandler<EventArgs<ICategory>> CategoryRemoved;

    event EventHandler<EventArgs<ICategory>> CategoryChanged;

    IEnumerable<ICategory> GetCategories();

    /// <summary>The category of the id; null when there is none.</summary>
    ICategory GetCategory(Guid categoryId);

    void Add(ICategory category);

    void Remove(ICategory category);

    /// <summary>Replaces the category of the id with the given one.</summary>
    void Update(Guid categoryId, ICategory category);
  }
}
