namespace Devart.SytaTor
{
  /// <summary>
  /// The kind of a source of rows in a query's FROM list (a table, a view, a table function, a subquery, a
  /// stored select's result, a collection). The designer's table models, controllers, skins and themes name a
  /// subquery also Derived, SubqueryColumnInfo, Query and Querybased: the same kind.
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
    Collection,
    Derived = SubQuery,
    SubqueryColumnInfo = SubQuery,
    Query = SubQuery,
    Querybased = SubQuery
  }
}
