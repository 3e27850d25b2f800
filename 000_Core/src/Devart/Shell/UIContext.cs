namespace Devart.Shell
{
  /// <summary>
  /// The tool bars of a UI context (071 BarManager.cs holds the rest of the class).
  /// </summary>
  internal partial class UIContext
  {
    /// <summary>
    /// The context's command bars that are tool bars, in the context's order; menus and popups
    /// are left out.
    /// </summary>
    public ICommandBarCollection ToolsBarsLayout
    {
      get
      {
        CommandBarCollection layout = new CommandBarCollection();
        foreach (ICommandBar commandBar in CommandBars)
        {
          if (commandBar.Type == CommandBarType.ToolBar)
          {
            layout.Add(commandBar);
          }
        }
        return layout;
      }
    }
  }
}
