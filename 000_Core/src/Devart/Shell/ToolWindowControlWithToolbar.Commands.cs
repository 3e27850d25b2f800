using DevExpress.XtraBars;

namespace Devart.Shell
{
  /// <summary>
  /// A tool window's toolbar items run the shell's commands: BindButton joins an item to a command.
  /// </summary>
  public partial class ToolWindowControlWithToolbar
  {
    /// <summary>
    /// Joins <paramref name="item"/> to the shell command <paramref name="commandName"/> of
    /// <paramref name="commandGroup"/>: a click on the item invokes the command for this window;
    /// with <paramref name="useImage"/> and <paramref name="useText"/> the item shows the command's
    /// image and its text and tool tip. An item whose command is not registered is disabled.
    /// </summary>
    protected void BindButton(BarItem item, string commandName, string commandGroup, bool useImage, bool useText)
    {
      ICommand command = ServiceManager.Commands == null ? null : ServiceManager.Commands.FindCommand(commandName, commandGroup);
      if (command == null)
      {
        item.Enabled = false;
        return;
      }
      if (useImage && command.Image != null)
        item.Glyph = command.Image;
      if (useText)
      {
        item.Caption = command.Text;
        item.Hint = command.ToolTip;
      }
      item.ItemClick += delegate
      {
        ServiceManager.Commands.InvokeCommand(commandName, commandGroup, this);
      };
    }
  }
}
