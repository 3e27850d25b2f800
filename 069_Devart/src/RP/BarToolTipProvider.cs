/*
 * Supplies tooltip text for bar items. The handler takes the link from the event, or else the
 * manager's highlighted link. For items tagged with a studio bar control, it refreshes the command
 * and builds the tooltip from the command's tooltip plus a bold shortcut suffix. Any super tip is
 * rebuilt to hold only that text.
 */
using System.Globalization;
using Devart.Shell;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using Keys = System.Windows.Forms.Keys;

namespace RP
{
  /// <summary>
  /// Provides tooltips for the items of a BarManager.
  /// </summary>
  class BarToolTipProvider: IToolTipSupplier
  {
    private BarManager barManager;
    
    /// <summary>
    /// Creates a tooltip provider for the BarManager.
    /// </summary>
    public BarToolTipProvider(BarManager manager)
    {
      barManager = manager;
    }

    /// <summary>
    /// This method is invoked whenever a Tooltip Controller provides help for an object.
    /// </summary>
    public bool fmek(ToolTipControllerShowEventArgs toolTipShowEventArgs)
    {
      BarItemLink selectedItemLink = toolTipShowEventArgs.SelectedObject as BarItemLink ?? barManager.SelectionInfo.HighlightedLink;
      // Returns false when there is no link or item, or while any popup is open; every other path
      // returns true.
      if (selectedItemLink == null || selectedItemLink.Item == null || barManager.SelectionInfo.OpenedPopups.Count > 0)
        return false;

      IStudioBarControl commandItem = selectedItemLink.Item.Tag as IStudioBarControl;
      // The refresh and command update run before the command's ToolTip is read below.
      if (commandItem != null && commandItem.Command != null)
      {
        ((IRefreshableBarControl)commandItem).MmxQ();
        ((ICommandTarget)ServiceManager.Commands).UpdateCommand(commandItem.Command, null);
        // A null command tooltip hides the tip, but an empty string still shows.
        toolTipShowEventArgs.Show = commandItem.Command.ToolTip != null;
        if (toolTipShowEventArgs.Show)
        {
          IShortcutTableEntry shortcutEntry = ShellCommandBarService.e5P(commandItem.Command);
          // With no shortcut entry the suffix is empty, so the text is just the command's tooltip.
          string s = shortcutEntry == null ? string.Empty : string.Format(CultureInfo.CurrentCulture, " <b>({0})</b>", new BarShortcut((Keys)shortcutEntry.FirstKey, (Keys)shortcutEntry.SecondKey));

          toolTipShowEventArgs.ToolTip = commandItem.Command.ToolTip + s;
          if (toolTipShowEventArgs.SuperTip != null)
          {
            // Clearing first leaves the super tip with exactly one item that matches the plain
            // tooltip.
            toolTipShowEventArgs.SuperTip.Items.Clear();
            toolTipShowEventArgs.SuperTip.Items.Add(new ToolTipItem
            {
              Text = toolTipShowEventArgs.ToolTip
            });
          }
        }
      }
      else if (toolTipShowEventArgs.Show && !string.IsNullOrEmpty(toolTipShowEventArgs.ToolTip) && toolTipShowEventArgs.SuperTip != null)
      {
        // Items without a command get the same rebuild, but only when the tip is already shown
        // with non-empty text.
        toolTipShowEventArgs.SuperTip.Items.Clear();
        toolTipShowEventArgs.SuperTip.Items.Add(new ToolTipItem
        {
          Text = toolTipShowEventArgs.ToolTip
        });
      }

      return true;
    }
  }
}
