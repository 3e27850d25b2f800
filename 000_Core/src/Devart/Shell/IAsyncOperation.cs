namespace Devart.Shell
{
  /// <summary>
  /// An operation that runs in the background and that the async operation service keeps by name
  /// until it is done, so that it can be cancelled when the shell closes.
  /// </summary>
  public interface IAsyncOperation
  {
    string Name { get; }

    bool IsDone { get; }

    /// <summary>Whether Cancel was asked for since the operation started.</summary>
    bool CancelRequested { get; }

    void Cancel();
  }
}
