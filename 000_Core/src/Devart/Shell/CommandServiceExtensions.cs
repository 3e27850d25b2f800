namespace Devart.Shell
{
  /// <summary>
  /// The form of ICommandService.AddCommand that callers use without a behaviour: the command is
  /// added with CommandBehaviour.None.
  /// </summary>
  public static class CommandServiceExtensions
  {
    public static ICommand AddCommand(this ICommandService service, string commandName, string commandGroup, string category, string displayText, string toolTipText, int imageId)
    {
      return service.AddCommand(commandName, commandGroup, category, displayText, toolTipText, imageId, CommandBehaviour.None);
    }

    /// <summary>
    /// Adds a command with no text or image of its own (the shell shows its name).
    /// </summary>
    public static ICommand AddCommand(this ICommandService service, string commandName, string commandGroup, string category)
    {
      return service.AddCommand(commandName, commandGroup, category, null, null, -1, CommandBehaviour.None);
    }
  }
}
