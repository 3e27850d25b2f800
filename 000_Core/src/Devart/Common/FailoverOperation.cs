namespace Devart.Common
{
  /// <summary>The operation a connection's failover manager is asked about.</summary>
  internal enum FailoverOperation
  {
    TransactionStart,
    TransactionEnd
  }
}
