namespace Devart.Shell
{
  /// <summary>
  /// The form of ICommandBarService.AddBarControl that callers use with a width: a control given a
  /// width is a combo box of that width, the others are added with their flags alone.
  /// </summary>
  public static class CommandBarServiceExtensions
  {
    public static void AddBarControl(this ICommandBarService service, CommandBarControlType type, string commandName, string commandGroup, string commandBarName, int position, int? width, CommandBarItemFlags flags)
    {
      if (width.HasValue && width.Value > 0)
        service.AddBarComboBox(type, commandName, commandGroup, commandBarName, position, width.Value, (flags & CommandBarItemFlags.BeginGroup) != 0);
      else
        service.AddBarControl(type, commandName, commandGroup, commandBarName, position, flags);
    }

    /// <summary>Whether the named bar is shown now (a popup menu: while it is open); false for a bar the service does not hold.</summary>
    public static bool IsCommandBarVisible(this ICommandBarService service, string name)
    {
      ICommandBar bar = service[name];
      return bar != null && bar.Visible;
    }
  }
}
