/*
 * Declares a command target that also reports whether it is available, and that updates and
 * invokes commands with their status passed by reference.
 */
namespace j6
{
    internal interface IAvailableCommandTarget : Devart.Shell.ICommandTarget
    {
        bool IsAvaliable { get; }
        void UpdateCommand(Devart.Shell.ICommand command, ref Devart.Shell.CommandStatus status, object parameter);
        void InvokeCommand(Devart.Shell.ICommand command, ref Devart.Shell.CommandStatus status, object parameter);
    }
}
