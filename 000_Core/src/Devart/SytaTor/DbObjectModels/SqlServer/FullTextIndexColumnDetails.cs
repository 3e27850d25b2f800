namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>
  /// A column of a full-text index: the column, the column that tells its document type, its
  /// language (empty: the database's default) and whether statistical semantics are on.
  /// </summary>
  public class FullTextIndexColumnDetails
  {
    public FullTextIndexColumnDetails(IDbObjectReference column, IDbObjectReference typeColumn, string language, bool statisticalSemantics)
    {
      Column = column;
      TypeColumn = typeColumn;
      Language = language;
      StatisticalSemantics = statisticalSemantics;
    }

    public IDbObjectReference Column { get; private set; }

    public IDbObjectReference TypeColumn { get; private set; }

    public string Language { get; set; }

    public bool StatisticalSemantics { get; private set; }
  }
}
