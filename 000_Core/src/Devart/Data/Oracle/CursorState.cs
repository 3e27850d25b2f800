namespace Devart.Data.Oracle
{
  /// <summary>
  /// The state of a statement's cursor, which no file holds; written from OracleStatement (Inactive when
  /// released, AssignedSql after Prepare, Normal after an execute; a state below Normal cannot fetch) and
  /// ObjectValueConverter, which opens a returned cursor in state c, one that can fetch.
  /// </summary>
  internal enum CursorState
  {
    Inactive,
    AssignedSql,
    Normal,
    c = Normal
  }
}
