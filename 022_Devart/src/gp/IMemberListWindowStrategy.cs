/*
 * A command target that reports whether it is available and updates or invokes commands, passing
 * status by reference.
 */
namespace gp;

using Devart.SytaTor;
using Devart.Shell;

internal interface IMemberListWindowStrategy : ICommandTarget
{
    bool IsAvaliable { get; }
    void UpdateCommand(ICommand command, ref CommandStatus status, object args);
    void InvokeCommand(ICommand command, ref CommandStatus status, object args);
}
