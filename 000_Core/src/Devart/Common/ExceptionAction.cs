namespace Devart.Common
{
  /// <summary>What a connection does with an error: try the work again, or throw it.</summary>
  internal enum ExceptionAction
  {
    Retry,
    Raise
  }
}
