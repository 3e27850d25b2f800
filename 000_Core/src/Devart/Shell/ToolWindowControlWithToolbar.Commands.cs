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
    private readonly System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<BarItem, ICommand>> boundItems = new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<BarItem, ICommand>>();

    /// <summary>Brings each bound item's state in step with its command, as this window's handlers update it.</summary>
    private void UpdateBoundItems()
    {
      foreach (var bound in boundItems)
      {
        UpdateCommand(bound.Value, this);
        bound.Key.Enabled = bound.Value.Enabled;
      }
    }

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
      boundItems.Add(new System.Collections.Generic.KeyValuePair<BarItem, ICommand>(item, command));
      item.ItemClick += delegate
      {
        ServiceManager.Commands.InvokeCommand(command, this, new ICommandTarget[] { this });
      };
    }
  }
}
