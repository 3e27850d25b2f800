namespace Devart.Shell
{
  /// <summary>
  /// The window service's side that arranges the workspace: the main form, its docking and tab
  /// groups, and hiding tabbed windows while the layout changes.
  /// </summary>
  public interface IWorkspaceHost
  {
    IMainForm GetHost();

    object GetDockingManager();

    object GetTabGroups();

    void BeginLayoutSuspend();

    void EndLayoutSuspend();

    void HideTabbedWindows();

    void RestoreTabbedWindows();

    void CloseHiddenWindows();
  }
}
