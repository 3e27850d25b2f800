using System;
using Devart.Shell;

namespace Devart.Shell.Integration.Interfaces
{
  /// <summary>
  /// What a module's RegisterCommands is handed: adds the module's commands and command groups
  /// to the shell.
  /// </summary>
  public interface ICommandsIntegration
  {
    /// <summary>Adds a command of the name to the group.</summary>
    ICommand Add(string commandName, string commandGroup, string category, string displayText, string toolTipText, int imageId, CommandBehaviour behavior = CommandBehaviour.None);

    /// <summary>Adds a command group owned by the registering module.</summary>
    void AddGroup(string commandGroup);

    /// <summary>Whether the group holds a command of the name already.</summary>
    bool Contains(string commandName, string commandGroup);
  }
}
