namespace Devart.Shell.Wizards
{
  /// <summary>
  /// What the user settings wizard does with the chosen settings.
  /// </summary>
  internal enum ActionType
  {
    Export,
    Import,
    Reset
  }
}
