namespace Devart.Common
{
  /// <summary>
  /// Kind of a statement of a script (SqlStatement.GetKind, ScriptExecutor.ClassifyError);
  /// statements of kind Ignore are not executed.
  /// </summary>
  internal enum SqlStatementKind
  {
    Unknown,
    Ignore,
    ChangeDB,
    GO,
    Select,
    Insert,
    Update,
    Delete,
    Create,
    Drop,
    Alter,
    Grant,
    Revoke
  }
}
