using System;

namespace Devart.SytaTor
{
  /// <summary>
  /// What gives a destination its metadata: a kind of storage and, in it, a schema.
  /// </summary>
  public interface IMetadataProvider
  {
    StorageTypes Type { get; }

    string SchemaName { get; set; }
  }
}
