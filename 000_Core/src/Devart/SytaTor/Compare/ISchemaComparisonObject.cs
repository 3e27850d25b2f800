using Devart.SytaTor.Comparison.Data;

namespace Devart.SytaTor.Compare
{
  /// <summary>
  /// A compared pair of schema objects; the synchronization marks those it includes only because a chosen object
  /// depends on them.
  /// </summary>
  public interface ISchemaComparisonObject : IComparisonObject
  {
    bool IncludedAsDependency { get; set; }
  }
}
