using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;

namespace Devart.Shell
{
  /// <summary>
  /// The shell's registry of commands, grouped by command group, and the router that hands each
  /// command to the chain of command targets: filters, the active window and document, and the
  /// module that owns the command's group.
  /// </summary>
  [Guid("75CC0F03-9656-4F3B-9E7A-BC74B7984BA0")]
  public interface ICommandService : ICommandTarget
  {
    ICommand AddCommand(string commandName, string commandGroup, string category, string displayText, string toolTipText, int imageId, CommandBehaviour behavior);

    bool RemoveCommand(ICommand command);

    /// <summary>
    /// The command of the name in the group, or null.
    /// </summary>
    ICommand FindCommand(string commandName, string commandGroup);

    /// <summary>
    /// Names the module that handles the commands of the group; it is loaded when one of them is
    /// first carried out.
    /// </summary>
    void RegisterCommandGroup(string commandGroup, Guid moduleId);

    CommandStatus InvokeCommand(string commandName, string commandGroup, object instance);

    CommandStatus UpdateCommand(string commandName, string commandGroup, object instance);

    /// <summary>
    /// Updates the command through the given chain of command targets (a window's own chain)
    /// instead of the service's.
    /// </summary>
    CommandStatus UpdateCommand(ICommand command, object instance, IEnumerable<ICommandTarget> commandTargetChain);

    /// <summary>Carries the command out through the given chain of command targets.</summary>
    CommandStatus InvokeCommand(ICommand command, object instance, IEnumerable<ICommandTarget> commandTargetChain);
  }
}
