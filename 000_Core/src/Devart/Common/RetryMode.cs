namespace Devart.Common
{
  /// <summary>What a provider does after a lost connection (ConnectionLostEventArgs.RetryMode), as the handler decides.</summary>
  public enum RetryMode
  {
    /// <summary>No retry: the error is raised.</summary>
    NotSet,

    /// <summary>The connection is opened again.</summary>
    RetryConnection
  }
}
