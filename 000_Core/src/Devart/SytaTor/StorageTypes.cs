using System;

namespace Devart.SytaTor
{
  public enum StorageTypes
  {
    Database,
    DatabaseMetadataProvider
  }
}
