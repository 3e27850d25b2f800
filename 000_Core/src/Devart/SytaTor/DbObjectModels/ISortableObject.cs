using System.Collections.Generic;

namespace Devart.SytaTor.DbObjectModels
{
  /// <summary>
  /// An object over ordered columns (an index, a key): each column's sort direction by its name, and
  /// the references to those columns.
  /// </summary>
  public interface ISortableObject
  {
    IDictionary<string, SortDirection> SortOrders { get; }

    IDbObjectReference AddReference(IDbObjectReference reference);
  }
}
