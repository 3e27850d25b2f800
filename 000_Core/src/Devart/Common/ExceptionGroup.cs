namespace Devart.Common
{
  /// <summary>The kind of work that failed, as a connection's monitor is told of an error.</summary>
  internal enum ExceptionGroup
  {
    CreateStatement,
    Transactions
  }
}
