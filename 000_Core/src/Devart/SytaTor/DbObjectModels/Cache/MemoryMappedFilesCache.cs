using System;

namespace Devart.SytaTor.DbObjectModels.Cache
{
  /// <summary>
  /// The repository's properties cache. No caller of the built parts stores a text in it yet, so it
  /// holds nothing; Dispose releases it.
  /// </summary>
  public class MemoryMappedFilesCache : IPropertiesCache
  {
    public void Dispose()
    {
    }
  }
}
