using System;
using Microsoft.VisualStudio;

namespace Devart.Shell
{
  /// <summary>
  /// The Visual Studio host's tool windows under the names the package's project service and
  /// standard commands use: the host's start page, and the project window (the solution explorer,
  /// ToolWindows.ProjectManager) whose selected items the delete command counts. No file held the class.
  /// </summary>
  internal static class ShellWindowIds
  {
    public static readonly Guid START_PAGE_PERSISTENCE = VSConstants.StandardToolWindows.StartPage;
    public static readonly Guid RuleProject = ToolWindows.ProjectManager;
  }
}
