/*
 * Fills in tooltips for command-bar items. It takes the hovered link, or else the highlighted
 * link, and refreshes that item's command control and command state. It then shows the command's
 * tooltip with its keyboard shortcut appended and copies the same text into any super tip.
 */
using System.Globalization;
using DevExpress.Utils;
using DevExpress.XtraBars;
using Devart.Shell;
using Devart.Shell.Studio.Services.CommandBars;

namespace CommandBarInterop
{
  internal class CommandToolTipProvider : IToolTipProvider
  {
    public CommandToolTipProvider(IBarSelectionProvider selectionProvider) => this.selectionProvider = selectionProvider;

    public bool ShowCommandToolTip(ToolTipControllerShowEventArgs e)
    {
      var link = e.SelectedObject as BarItemLink ?? this.selectionProvider.Selection.HighlightedLink;
      // Returns false, leaving the event untouched, when there is no link or item or while any
      // popup is open.
      if (link == null || link.Item == null || this.selectionProvider.Selection.OpenedPopups.Count > 0)
        return false;

      if (link.Item.Tag is ICommandBarControl commandBarControl && commandBarControl.Command != null)
      {
        ((ICommandBarLinkControl)(object)commandBarControl).Refresh();
        ((ICommandTarget)ServiceManager.Commands).UpdateCommand(commandBarControl.Command, null);

        // A command whose ToolTip is null hides the tooltip entirely.
        e.Show = commandBarControl.Command.ToolTip != null;
        if (e.Show)
        {
          var shortcut = CommandBarsService.FindShortcut(commandBarControl.Command);
          // With a shortcut, its text is appended in bold inside parentheses; without one, nothing
          // is appended.
          var shortcutString = shortcut == null ? string.Empty : string.Format(CultureInfo.CurrentCulture, " <b>({0})</b>", new BarShortcut((System.Windows.Forms.Keys) shortcut.FirstKey, (System.Windows.Forms.Keys) shortcut.SecondKey));
          e.ToolTip = commandBarControl.Command.ToolTip + shortcutString;
          if (e.SuperTip != null)
          {
            // The super tip is rebuilt from the final tooltip text so both show the same content.
            e.SuperTip.Items.Clear();
            e.SuperTip.Items.Add(new ToolTipItem { Text = e.ToolTip });
          }
        }
      }
      else if (e.Show
               && !string.IsNullOrEmpty(e.ToolTip)
               && e.SuperTip != null)
      {
        e.SuperTip.Items.Clear();
        e.SuperTip.Items.Add(new ToolTipItem { Text = e.ToolTip });
      }

      // True is returned even when neither branch changed the event.
      return true;
    }

    private readonly IBarSelectionProvider selectionProvider;
  }
}
