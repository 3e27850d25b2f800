using System.Collections.Generic;

namespace Devart.Shell
{
  /// <summary>
  /// Supplies the context menu commands for objects of one type and handles them. The popup
  /// service asks it with the selected objects, or with one object at a time.
  /// </summary>
  public interface IPopupProvider
  {
    /// <summary>
    /// The commands to add to the menu for the object; the command is the one that opened the
    /// menu, or null.
    /// </summary>
    IList<CommandInfo> GetPopupCommands(object objectItem, ICommand command);

    CommandStatus UpdateCommand(ICommand command, object objects);

    CommandStatus InvokeCommand(ICommand command, object objects);
  }
}
