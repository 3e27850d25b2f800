namespace Devart.SytaTor.Comparison.Data
{
  /// <summary>
  /// A compared pair of objects (here a table's data in two revisions) that the data comparison results grid shows;
  /// made by the data compare engine, which is not in the build; the source control part reads its sides and state.
  /// </summary>
  public interface IComparisonObject
  {
    IDbObject Source { get; }

    IDbObject Target { get; }

    Devart.SytaTor.Compare.ComparisonState State { get; }

    /// <summary>Whether the pair goes into the synchronization script.</summary>
    bool IncludeInScript { get; set; }
  }
}
