namespace Devart.SytaTor.Data
{
  /// <summary>
  /// Where a statement of a script stands; a handler sets Canceled to stop the script.
  /// </summary>
  public enum SqlStatementStatus
  {
    StatementPrepare,
    Executing,
    Executed,
    Success,
    Canceled
  }
}
