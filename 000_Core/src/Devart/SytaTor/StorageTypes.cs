using System;

namespace Devart.SytaTor
{
  /// <summary>
  /// The kind of storage a destination writes to.
  /// </summary>
  public enum StorageTypes
  {
    Database,
    DatabaseMetadataProvider,
    SchemaSnapshot,
    ScriptsFolder
  }
}
