namespace Devart.Shell.Core.Interfaces.Services.Command
{
  /// <summary>
  /// Takes the handlers of commands: a pair of handlers for each command, one to carry it out and
  /// one to update its state.
  /// </summary>
  public interface ICommandHandlerRegistrator
  {
    void RegisterCommandHandlers(string commandName, string commandGroup, CommandHandler invokeHandler, CommandHandler updateHandler);
  }
}
