// Stand-in for DevExpress.Data.Filtering.Helpers.IBoundProperty: a property that a filter editor offers (a column,
// with its children where it is a collection), the members that the filter columns implement.
using System;
using System.Collections.Generic;

namespace DevExpress.Data.Filtering.Helpers
{
  public interface IBoundProperty
  {
    string Name { get; }
    string DisplayName { get; }
    Type Type { get; }
    bool HasChildren { get; }
    bool IsAggregate { get; }
    IBoundProperty Parent { get; }
    List<IBoundProperty> Children { get; }
  }
}
