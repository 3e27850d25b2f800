namespace Devart.Data.Oracle
{
  /// <summary>
  /// The kind of a statement by its first word, which no file holds; written from OracleStatement.Prepare,
  /// which sets it, and its execute, which sends it with the request. ProcedureRequest tests it as b (a
  /// query, whose fetch count is sent) and i and j (the two PL/SQL kinds, sent with one row).
  /// </summary>
  internal enum LexemKind
  {
    None,
    Select,
    Update,
    Delete,
    Insert,
    Create,
    Drop,
    Alter,
    Begin,
    Block,
    b = Select,
    i = Begin,
    j = Block
  }
}
