namespace Devart.SytaTor
{
  /// <summary>
  /// A mapper of a source that can change under it (a folder of scripts): IsOutdated tells that the models it loaded no longer match the source.
  /// </summary>
  public interface IOutdateableMapper : IObjectMapper
  {
    bool IsOutdated { get; }
  }
}
