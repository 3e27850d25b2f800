namespace Devart.SytaTor.Comparison.Data
{
  /// <summary>
  /// A compared pair of objects (here a table's data in two revisions) that the data comparison results grid shows;
  /// made by the data compare engine, which is not in the build.
  /// </summary>
  public interface IComparisonObject
  {
  }
}
