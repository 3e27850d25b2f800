namespace Devart.Shell
{
  /// <summary>
  /// The arrangement of the main window's tool windows; each has its own saved docking layout.
  /// </summary>
  public enum WindowsLayout
  {
    Default,
    Debug,
    Custom,
    Tabbed,
    SDI,
    ToolTabsLeft,
    VS2003,
    NotApplied
  }
}
