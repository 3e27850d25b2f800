namespace Devart.Shell.Compare
{
  /// <summary>
  /// Shows the error of a failed compare operation to the user (in the error list, a message box)
  /// and marks it handled. Resolved from the compare views' service provider when registered.
  /// </summary>
  public interface IOperationFailedProvider
  {
    void ShowError(OperationFailedEventArgs args);
  }
}
