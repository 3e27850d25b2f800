/*
 * Extends ICommandTarget with an availability flag and matching update and invoke handlers that
 * take command status by reference.
 */
using Devart.Shell;
namespace CommandTargets
{
    internal interface IShellCommandHandler : ICommandTarget
    {
        bool IsAvaliable { get; }
        void UpdateCommand(ICommand command, ref CommandStatus status, object parameter);
        void InvokeCommand(ICommand command, ref CommandStatus status, object parameter);
    }
}
