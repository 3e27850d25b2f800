namespace Devart.Shell
{
  /// <summary>
  /// How much a help context counts when the help service picks the keyword for F1: the context of
  /// the highest priority wins, so the values rise with the priority.
  /// </summary>
  public enum HelpContextPriority
  {
    Disallowed = -1,
    None = 0,
    NotInitialized = None,
    Low = 1,
    General = 2,
    Default = 3,
    Normal = Default,
    Medium = Default,
    Control = 4,
    QueryEditor = 5,
    ActiveToolWindow = 6,
    ActiveDocument = 7,
    Activated = 8,
    Focused = 9,
    UserControlFocused = Focused,
    High = 10,
    Higher = 11,
    VeryHigh = Higher,
    Highest = 12,
    IdealMatch = 13,
    Topmost = 14
  }
}
