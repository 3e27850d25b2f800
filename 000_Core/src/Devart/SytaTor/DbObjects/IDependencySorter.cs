using System;
using System.Collections.Generic;

namespace Devart.SytaTor.DbObjects
{
  /// <summary>
  /// Orders objects so that each comes after those it depends on; what cannot be ordered (a cycle
  /// of foreign keys) is split off into appendices (ALTER scripts) written after their object.
  /// </summary>
  public interface IDependencySorter
  {
    IDictionary<IDependencySortProvider, IList<IObjectInfo>> Appendices { get; }

    List<IDependencySortProvider> SortByDependencies(IDictionary<string, IList<IDependencySortProvider>> objectsByTypes);
  }
}
