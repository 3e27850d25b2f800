namespace Devart.Data.MySql
{
  /// <summary>The step of a MySQL transaction that is traced (LocalTransaction.BeginTrace, EndTrace).</summary>
  internal enum MySqlTrace
  {
    Commit,
    Rollback,
    Savepoint,
    RollBackToSavepoint
  }
}
