namespace Devart.SytaTor
{
  /// <summary>How much of an object the object manager keeps is known (DbObjectManager.SetObjectCacheState).</summary>
  public enum CacheItemState
  {
    /// <summary>Only what its row in a list tells (it may still hold details of an earlier describe).</summary>
    Partial,

    /// <summary>Read from the server as it exists there now.</summary>
    Existed
  }
}
