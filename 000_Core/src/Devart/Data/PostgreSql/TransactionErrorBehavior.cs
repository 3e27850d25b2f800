namespace Devart.Data.PostgreSql
{
  /// <summary>What a connection does with its open transaction when a statement in it fails.</summary>
  internal enum TransactionErrorBehavior
  {
    None,
    RollbackTransaction
  }
}
