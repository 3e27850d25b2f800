namespace Devart.Shell
{
  /// <summary>
  /// How the shell shows itself: with its windows, or as a console program that runs a command line
  /// and shows no window. Names that the callers use for the same mode are aliases.
  /// </summary>
  public enum GUIMode
  {
    /// <summary>The windows of the shell are shown.</summary>
    Standard = 0,
    Default = Standard,
    Normal = Standard,
    GUI = Standard,
    Desktop = Standard,
    Visual = Standard,
    IDE = Standard,
    /// <summary>Run from the command line; no window is shown.</summary>
    Console = 1,
    NoVisualElements = Console,
    /// <summary>One document window at a time.</summary>
    SDI = 2,
    Document = 3,
    Macro = 4,
    Setup = 5,
    VerticalTabs = 6
  }
}
