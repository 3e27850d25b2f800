namespace Devart.SytaTor
{
  /// <summary>The kind of statement the query builder designs: a SELECT (also named SelectStatement), an UPDATE, a
  /// DELETE, an INSERT of a query's rows (Insert), its query (TargetSelect), and an INSERT of values (RawInsert).</summary>
  public enum DesignStatementType
  {
    Select,
    Update,
    Delete,
    Insert,
    TargetSelect,
    RawInsert,
    SelectStatement = Select,
    InsertSelect = TargetSelect,
    InsertStatement = Insert,
    SelectQuery = Select,
    InsertQuery = Insert,
    /// <summary>A UNION of selects and a stored procedure's call: kinds 004's editors tell apart and this builder designs none of.</summary>
    Union = 100,
    StoredProcedure
  }
}
