namespace Devart.SytaTor
{
  /// <summary>
  /// The two sides of a comparison (001's data compare connections page sets them through this type): the source
  /// connection and the target connection that is brought to the source.
  /// </summary>
  public abstract class Comparer
  {
    public IDataConnectionSupport SourceConnectionSupport { get; set; }

    public IDataConnectionSupport TargetConnectionSupport { get; set; }
  }
}
