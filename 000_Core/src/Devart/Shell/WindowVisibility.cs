namespace Devart.Shell
{
  /// <summary>
  /// The state of a tool window, kept in the saved layouts by name.
  /// </summary>
  public enum WindowVisibility
  {
    Default,
    Hidden,
    Visible,
    Active,
    VisibleActive,
    AutoHide,
    Floating,
    Docked,
    Dock,
    Tabbed,
    Removed,
    Show,
    Hide,
    Invisible,
    HiddenInactive,
    Never,
    Collapsed,
    HideAtFirstOpening,
    Shared,
    Window,
    VsToolWindow,
    IfVsIsClosingOrUINotInExclusiveMode
  }
}
