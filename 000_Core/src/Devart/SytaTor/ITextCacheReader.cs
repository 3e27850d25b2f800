namespace Devart.SytaTor
{
  /// <summary>
  /// Reads back a text that a text cache writer stored, by its place in the cache.
  /// </summary>
  public interface ITextCacheReader
  {
    string Read(ObjectCacheInfo cacheInfo);

    void Close();
  }
}
