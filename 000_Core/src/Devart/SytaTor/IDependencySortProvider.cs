using System;

namespace Devart.SytaTor
{
  /// <summary>An item that the dependency sorter orders by the object it stands for.</summary>
  public interface IDependencySortProvider
  {
    /// <summary>The object whose dependencies order the item; null puts it first.</summary>
    IDbObject SortEntity { get; }
  }
}
