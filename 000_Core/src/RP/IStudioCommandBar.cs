using Devart.Shell;

namespace RP
{
  /// <summary>
  /// A studio command bar: ICommandBar with its controls added and removed as IStudioBarControl.
  /// </summary>
  internal interface IStudioCommandBar : ICommandBar
  {
    /// <summary>
    /// Adds a control for the command at the position.
    /// </summary>
    IStudioBarControl tmx3(ICommand command, CommandBarControlType type, int position);

    /// <summary>
    /// Removes a control of this bar.
    /// </summary>
    void tmx8(IStudioBarControl control);
  }
}
