namespace Devart.Common
{
  /// <summary>What became of a connection's transaction (TransactionStateChangedEventArgs).</summary>
  public enum TransactionAction
  {
    Added,
    Removed
  }
}
