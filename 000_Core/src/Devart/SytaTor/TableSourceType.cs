namespace Devart.SytaTor
{
  /// <summary>
  /// The kind of a source of rows in a query's FROM list (a table, a view, a table function, a subquery, a
  /// stored select's result). The designer's table models and controllers name a subquery also Derived and
  /// SubqueryColumnInfo: the same kind.
  /// </summary>
  public enum TableSourceType
  {
    None,
    Unknown,
    Table,
    View,
    TableFunction,
    SubQuery,
    StoredSelectResult,
    Derived = SubQuery,
    SubqueryColumnInfo = SubQuery
  }
}
