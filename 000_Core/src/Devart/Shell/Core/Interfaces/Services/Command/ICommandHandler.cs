namespace Devart.Shell.Core.Interfaces.Services.Command
{
  /// <summary>
  /// An object that handles one command: updates its state before it is shown and carries it
  /// out. The status is passed by reference so that the handler can change it.
  /// </summary>
  public interface ICommandHandler
  {
    void Update(ICommand command, ref CommandStatus status, object parameter);

    void Invoke(ICommand command, ref CommandStatus status, object parameter);
  }
}
