namespace Devart.SytaTor.DbObjectModels
{
  /// <summary>
  /// The order of a column in an index or key.
  /// </summary>
  public enum SortDirection
  {
    Ascending,
    Descending,
    Asc = Ascending,
    Desc = Descending
  }
}
