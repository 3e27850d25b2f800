namespace Devart.SytaTor.Data
{
  /// <summary>
  /// The kind of a SQL statement, as the script parser tells it.
  /// </summary>
  public enum SqlStatementType
  {
    None,
    Unknown,
    Select,
    Query,
    Insert,
    Update,
    Delete,
    Dml,
    Create,
    Alter,
    Drop,
    Use,
    Call,
    Procedure,
    Custom
  }
}
