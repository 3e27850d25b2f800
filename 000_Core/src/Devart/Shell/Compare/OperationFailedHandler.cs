namespace Devart.Shell.Compare
{
  /// <summary>Handles a failed operation; a handler that deals with the exception sets e.Handled.</summary>
  public delegate void OperationFailedHandler(object sender, OperationFailedEventArgs e);
}
