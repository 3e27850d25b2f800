using System;
using System.Collections.Generic;

namespace Devart.SytaTor.DbObjectModels
{
  /// <summary>A unique key or primary key of a table: its columns in their sort order.</summary>
  public class UniqueKeyModel : DbObjectModel, ISortableObject, IDbSystemNamedObject
  {
    public UniqueKeyModel(string name, IDbObjectReference parent = null, ILocation location = null)
      : base(DbObjectType.UniqueKey, name, parent, location)
    {
      SortOrders = new Dictionary<string, SortDirection>(StringComparer.OrdinalIgnoreCase);
    }

    public bool IsPrimary { get; set; }

    public bool IsSystemNamed { get; set; }

    public IDictionary<string, SortDirection> SortOrders { get; private set; }
  }
}
