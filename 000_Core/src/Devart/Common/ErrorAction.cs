namespace Devart.Common
{
  /// <summary>What a connection does after an error: give up and throw, or try the step again.</summary>
  internal enum ErrorAction
  {
    Abort,
    Retry
  }
}
