namespace Devart.SytaTor
{
  /// <summary>
  /// Where an object's text stands in a text cache: its offset in the cache stream and its length.
  /// </summary>
  public class ObjectCacheInfo
  {
    public long Offset { get; set; }

    public long Length { get; set; }
  }
}
