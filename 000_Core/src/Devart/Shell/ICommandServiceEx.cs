using System.Collections.Generic;

namespace Devart.Shell
{
  /// <summary>
  /// Lets the command bars route a command along a chain of targets that they keep between
  /// updates.
  /// </summary>
  public interface ICommandServiceEx
  {
    /// <summary>
    /// The targets that a command of the group is routed through, first asked first.
    /// </summary>
    IList<ICommandTargetItem> GetCommandTargetChain(string commandGroup);

    /// <summary>
    /// Updates the command along the chain; targets that do not support it are removed from the
    /// list.
    /// </summary>
    CommandStatus UpdateCommand(ICommand command, IList<ICommandTargetItem> commandTargetChain);
  }
}
