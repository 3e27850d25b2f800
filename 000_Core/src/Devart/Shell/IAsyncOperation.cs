namespace Devart.Shell
{
  /// <summary>
  /// An operation that runs in the background and that the async operation service keeps by name
  /// until it is done, so that it can be cancelled when the shell closes.
  /// </summary>
  public interface IAsyncOperation
  {
    string Name { get; set; }

    bool IsDone { get; }

    /// <summary>Whether Cancel was called since the last start.</summary>
    bool CancelRequested { get; }

    /// <summary>Whether the last run ended by its work finishing (neither failed nor canceled).</summary>
    bool HasCompleted { get; }

    void Cancel();

    event System.EventHandler<AsyncOperationEventArgs> Done;

    void Start(bool inCurrentThread);
  }
}
