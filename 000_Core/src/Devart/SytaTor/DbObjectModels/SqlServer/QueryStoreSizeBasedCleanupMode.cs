namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>Whether the query store cleans up when it nears its size.</summary>
  public enum QueryStoreSizeBasedCleanupMode
  {
    Auto,
    Off
  }
}
