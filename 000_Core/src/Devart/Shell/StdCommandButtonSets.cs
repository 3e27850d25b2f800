namespace Devart.Shell
{
  /// <summary>
  /// The shell's standard command set under the name 071 CommandService compares a command's group
  /// with (a standard command asked from a tool window does not go on to the active document); the
  /// value is CommandGroups.Standard, the group the standard commands are registered in.
  /// </summary>
  internal static class StdCommandButtonSets
  {
    public const string StandardCommand = CommandGroups.Standard;
  }
}
