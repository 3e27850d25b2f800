namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>How ALTER DATABASE ends open transactions.</summary>
  public enum TransactionTerminate
  {
    None,
    RollbackAfter,
    RollbackImmediate,
    NoWait
  }
}
