namespace Devart.Common
{
  /// <summary>Why a provider's connection was lost (ConnectionLostEventArgs.Cause).</summary>
  public enum ConnectionLostCause
  {
    /// <summary>The network connection to the server broke.</summary>
    NetworkConnectionLost
  }
}
