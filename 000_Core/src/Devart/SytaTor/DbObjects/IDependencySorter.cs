using System;
using System.Collections.Generic;

namespace Devart.SytaTor.DbObjects
{
  /// <summary>Orders objects so that each comes after the objects it depends on.</summary>
  public interface IDependencySorter
  {
    /// <summary>Objects that are written with an owner rather than alone (for example a table's foreign keys), by owner.</summary>
    IDictionary<IDependencySortProvider, IList<IObjectInfo>> Appendices { get; }

    List<IDependencySortProvider> SortByDependencies(IDictionary<string, IList<IDependencySortProvider>> objectsByTypes);
  }
}
