namespace Devart.Common
{
  /// <summary>What a connection does after a failed operation: raise the error, or try the operation again.</summary>
  internal enum FailoverAction
  {
    Raise,
    Retry
  }
}
