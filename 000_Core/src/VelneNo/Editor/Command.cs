namespace VelneNo.Editor
{
  /// <summary>
  /// An editor command with no argument (CommandTable's CommandNN fields, CommandBinding's
  /// CommandHandler, the selection controller's extend step); ShortcutRegistry calls it when its
  /// key is pressed.
  /// </summary>
  public delegate void Command();
}
