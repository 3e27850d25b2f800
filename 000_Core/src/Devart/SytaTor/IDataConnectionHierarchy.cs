using System;
using Devart.Shell;

namespace Devart.SytaTor
{
  /// <summary>
  /// The object tree of one database connection (its databases, schemas and objects), grouped as its schema type
  /// tells; errors of its background refreshes are reported through AsyncError.
  /// </summary>
  public interface IDataConnectionHierarchy : IHierarchy
  {
    IDataConnectionSupport ConnectionSupport { get; }

    SchemaType SchemaType { get; set; }

    event EventHandler<HierarchyAsyncErrorEventArgs> AsyncError;
  }
}
