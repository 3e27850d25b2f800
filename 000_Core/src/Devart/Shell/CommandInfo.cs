namespace Devart.Shell
{
  /// <summary>
  /// A command to place on a command bar: the command, its position among the bar's controls, and
  /// the kind of control that presents it. Popup providers answer lists of these. A value: its default has no command
  /// (the command bar services' empty placeholder).
  /// </summary>
  public struct CommandInfo
  {
    private ICommand command;
    private int position;
    private CommandBarControlType controlType;

    public CommandInfo(ICommand command, int position, CommandBarControlType controlType)
    {
      this.command = command;
      this.position = position;
      this.controlType = controlType;
    }

    public ICommand Command
    {
      get { return command; }
      set { command = value; }
    }

    public int Position
    {
      get { return position; }
      set { position = value; }
    }

    public CommandBarControlType ControlType
    {
      get { return controlType; }
      set { controlType = value; }
    }
  }
}
