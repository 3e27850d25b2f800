using System;

namespace Devart.SytaTor
{
  /// <summary>An item that takes part in a dependency sort: the object it stands for.</summary>
  public interface IDependencySortProvider
  {
    IDbObject SortEntity { get; }
  }
}
