namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>How a full-text index was last populated (sys.fulltext_indexes' crawl_type: F, I, U, P).</summary>
  public enum PopulationType
  {
    None,
    Full,
    Incremental,
    Update,
    Paused
  }
}
