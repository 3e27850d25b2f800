using System;

namespace Devart.SytaTor
{
  /// <summary>
  /// What the dependency sorter orders: a database object, or a wrapper (a compared pair, a
  /// sample) that stands for one.
  /// </summary>
  public interface IDependencySortProvider
  {
    /// <summary>The database object that the entry stands for, whose dependencies decide its place.</summary>
    IDbObject SortEntity { get; }
  }
}
