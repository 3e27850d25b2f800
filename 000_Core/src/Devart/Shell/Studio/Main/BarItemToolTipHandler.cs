using System.Globalization;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraBars;

namespace Devart.Shell.Studio.Main
{
  /// <summary>
  /// Tool tips of the bar items of the main form's bar manager: the command's tool tip with its
  /// shortcut appended in bold.
  /// </summary>
  internal class BarItemToolTipHandler : IToolTipHandler
  {
    private readonly BarManager barManager;

    public BarItemToolTipHandler(BarManager barManager)
    {
      this.barManager = barManager;
    }

    public bool HandleToolTip(ToolTipControllerShowEventArgs eventArgs)
    {
      BarItemLink link = eventArgs.SelectedObject as BarItemLink ?? barManager.SelectionInfo.HighlightedLink;
      // No tool tip is handled over an open menu; other handlers are asked then.
      if (link == null || link.Item == null || barManager.SelectionInfo.OpenedPopups.Count > 0)
      {
        return false;
      }
      ICommandBarControl control = link.Item.Tag as ICommandBarControl;
      if (control != null && control.Command != null)
      {
        IInternalBarControl internalControl = control as IInternalBarControl;
        if (internalControl != null)
        {
          internalControl.PrepareForUpdate();
        }
        ICommandTarget commands = ServiceManager.Commands as ICommandTarget;
        if (commands != null)
        {
          commands.UpdateCommand(control.Command, null);
        }
        eventArgs.Show = control.Command.ToolTip != null;
        if (eventArgs.Show)
        {
          IShortcutTableEntry shortcut = RP.ShellCommandBarService.e5P(control.Command);
          string suffix = shortcut == null ? string.Empty : string.Format(CultureInfo.CurrentCulture, " <b>({0})</b>", new BarShortcut((Keys)shortcut.FirstKey, (Keys)shortcut.SecondKey));
          eventArgs.ToolTip = control.Command.ToolTip + suffix;
          SetSingleItem(eventArgs);
        }
      }
      else if (eventArgs.Show && !string.IsNullOrEmpty(eventArgs.ToolTip))
      {
        SetSingleItem(eventArgs);
      }
      return true;
    }

    internal static void SetSingleItem(ToolTipControllerShowEventArgs eventArgs)
    {
      if (eventArgs.SuperTip != null)
      {
        eventArgs.SuperTip.Items.Clear();
        eventArgs.SuperTip.Items.Add(new ToolTipItem { Text = eventArgs.ToolTip });
      }
    }
  }
}
