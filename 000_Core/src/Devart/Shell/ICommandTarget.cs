namespace Devart.Shell
{
  /// <summary>
  /// An object that handles commands: asked for a command's state before it is shown, and to
  /// carry it out when it is chosen. A target registers a pair of handlers for each command it
  /// knows, and answers CommandStatus.NotSupported for the others.
  /// </summary>
  public interface ICommandTarget
  {
    /// <summary>
    /// The name of the shortcut context whose key bindings apply while the target is active.
    /// </summary>
    string ShortcutContext { get; }

    void RegisterCommandHandlers(string commandName, string commandGroup, CommandHandler invokeHandler, CommandHandler updateHandler);

    CommandStatus UpdateCommand(ICommand command, object instance);

    CommandStatus InvokeCommand(ICommand command, object instance);
  }
}
