using System.Collections.Generic;

namespace Devart.Shell
{
  /// <summary>
  /// Adds the command targets of one source (the main window, a form, a tool window) to the chain
  /// that a command is routed through.
  /// </summary>
  public interface ICommandTargetProvider
  {
    void PopulateTargets(ICommand command, bool checkProvider, IList<ICommandTargetItem> targets);
  }
}
