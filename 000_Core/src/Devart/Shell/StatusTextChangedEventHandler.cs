namespace Devart.Shell
{
  /// <summary>
  /// Handles a change of an operation's status text.
  /// </summary>
  public delegate void StatusTextChangedEventHandler(IAsyncUIOperation operation, string statusText);
}
