namespace Devart.Shell
{
  /// <summary>
  /// Handles one command for a command target: asked with the command's status to update it, or
  /// to carry the command out. The status is passed by reference so that a handler can change it.
  /// </summary>
  public delegate void CommandHandler(ICommand command, ref CommandStatus status, object parameter);
}
