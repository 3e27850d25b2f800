/*
 * Wraps a command as a DevExpress BarButtonItem on a command bar. The item is created lazily
 * through the base class's GetBarItem, and its clicks go to the host bar's ExecuteEntry. Drop-down
 * and split drop-down buttons get a drop-down arrow that is enabled only once a popup host is
 * attached through AttachHost, whether that happens before or after the item exists. For split
 * buttons, a click on a control in the attached host replaces the button's command with that
 * control's command. ApplyCommand returns to the constructor's command when the borrowed one
 * becomes disabled or hidden.
 */
using System;
using DevExpress.XtraBars;
using Devart.Shell;

internal sealed class CommandBarButton : CommandBarItemBase
{
    /// <summary>
    /// Popup host set by AttachHost; while it is null, CreateBarItem leaves the drop-down arrow
    /// disabled.
    /// </summary>
    private CommandBarHost comboHost;
    /// <summary>
    /// Command given at construction, kept so a split button can return to it after SwitchCommand
    /// has replaced itemCommand with a command picked from the popup.
    /// </summary>
    private ICommand originalCommand;

    public CommandBarButton(CommandBarHost host, CommandBarControlType type, ICommand command, int position)
        : base(host, type, command, position)
    {
        originalCommand = command;
    }

    public override bool CaptionVisible
    {
        get
        {
            if (barItem == null)
            {
                return base.CaptionVisible;
            }
            // Read from the item's paint style so it reflects the actual look; only CaptionGlyph
            // counts as caption shown.
            return barItem.PaintStyle == BarItemPaintStyle.CaptionGlyph;
        }
        set
        {
            // The base setter stores showCaption and, on toolbars, strips '&' from the caption;
            // the paint style is then switched between caption-plus-glyph and standard.
            base.CaptionVisible = value;
            if (barItem != null)
            {
                if (value)
                {
                    barItem.PaintStyle = BarItemPaintStyle.CaptionGlyph;
                    return;
                }
                barItem.PaintStyle = BarItemPaintStyle.Standard;
            }
        }
    }

    public override bool Visible
    {
        get
        {
            // On a Bar, visibility is expressed as the enabled state rather than link visibility;
            // elsewhere the link-based base behaviour applies.
            if (hostBar.GetBarControl() is Bar)
            {
                return Enabled;
            }
            return base.Visible;
        }
        set
        {
            if (hostBar.GetBarControl() is Bar)
            {
                // On a Bar only hiding has an effect, by disabling. Since base ApplyCommand sets
                // Enabled before Visible, a command that is enabled but not visible ends up
                // disabled.
                if (!value)
                {
                    Enabled = false;
                }
            }
            else
            {
                base.Visible = value;
            }
        }
    }

    public override void ApplyCommand(bool fullUpdate)
    {
        base.ApplyCommand(fullUpdate);
        if (fullUpdate && barItem != null)
        {
            // After a full update the description mirrors the tooltip.
            GetBarItem().Description = ToolTip;
        }
        if (itemCommand != null)
        {
            BarButtonItem button = (BarButtonItem)GetBarItem();
            // The style becomes Check the first time the command is checked, so Down can show as
            // pressed; it is not switched back when unchecked.
            if (!button.Down && itemCommand.Checked)
            {
                button.ButtonStyle = BarButtonStyle.Check;
            }
            button.Down = itemCommand.Checked;
            if (!itemCommand.Enabled || !itemCommand.Visible)
            {
                // A split button holding a borrowed command falls back to the original.
                // SwitchCommand calls ApplyCommand(true) again, which now sees itemCommand equal
                // to originalCommand, so it switches no further even if the original is also
                // disabled.
                if (Type == CommandBarControlType.SplitDropDownButton && itemCommand != originalCommand)
                {
                    SwitchCommand(originalCommand);
                }
            }
        }
    }

    internal void AttachHost(ICommandBar bar)
    {
        // Only a CommandBarHost is kept; split buttons subscribe to its control clicks so that a
        // picked entry becomes the button's command.
        comboHost = bar as CommandBarHost;
        if (Type == CommandBarControlType.SplitDropDownButton)
        {
            comboHost.AddControlClick(OnHostControlClick);
        }
        // Handles the case where the bar item already exists; if it does not, CreateBarItem
        // enables the drop-down itself.
        EnableDropDown();
    }

    protected override void CreateBarItem()
    {
        BarButtonItem button = new BarButtonItem(hostBar.GetBarManager(), "");
        // Item name is the command's Group and Name joined by a dot, e.g. group 'Edit' and name
        // 'Copy' give 'Edit.Copy'.
        button.Name = itemCommand.Group + "." + itemCommand.Name;
        button.Id = hostBar.GetBarManager().GetNewItemId();
        // Tag points back to this wrapper so it can be reached from the bar item.
        button.Tag = this;
        if (controlType == CommandBarControlType.DropDownButton || controlType == CommandBarControlType.SplitDropDownButton)
        {
            button.ButtonStyle = BarButtonStyle.DropDown;
            // The drop-down arrow starts disabled and is enabled just below, or later in
            // EnableDropDown, once a popup host is present.
            button.DropDownEnabled = false;
        }
        button.ItemClick += OnItemClick;
        button.BeforePopup += OnBeforePopup;
        if (comboHost != null)
        {
            button.DropDownEnabled = true;
        }
        CaptionVisible = showCaption;
        // Stores the item, names it again from the command and raises the base Changed event.
        SetBarItem(button);
    }

    private void EnableDropDown()
    {
        // Both the host and the bar item are needed; CreateBarItem turns it on itself when the
        // host was attached first.
        if (comboHost == null || barItem == null)
        {
            return;
        }
        ((BarButtonItem)barItem).DropDownEnabled = true;
    }

    private void SwitchCommand(ICommand command)
    {
        // Swaps the command, renames the item to match, lets the host refresh the control, then
        // fully reapplies state, icon, caption and tooltip from the new command.
        itemCommand = command;
        BarButtonItem button = (BarButtonItem)GetBarItem();
        button.Name = itemCommand.Group + "." + itemCommand.Name;
        hostBar.UpdateControl(this);
        ApplyCommand(true);
    }

    private void OnItemClick(object sender, ItemClickEventArgs e)
    {
        // isClicking ignores nested clicks raised while the entry executes; the finally block
        // resets it even when execution throws.
        if (!isClicking)
        {
            isClicking = true;
            try
            {
                hostBar.ExecuteEntry(this);
            }
            finally
            {
                isClicking = false;
            }
        }
    }

    private void OnBeforePopup(object sender, EventArgs e)
    {
        BarButtonItem button = (BarButtonItem)barItem;
        bool isEmpty = false;
        // CheckEmpty reports through the ref flag whether the host has nothing to show; an empty
        // host gets no drop-down control, so nothing pops up.
        comboHost.CheckEmpty(ref isEmpty);
        if (isEmpty)
        {
            button.DropDownControl = null;
            return;
        }
        // The host's bar control is attached once and reused for later popups.
        if (button.DropDownControl == null)
        {
            button.DropDownControl = (PopupControl)comboHost.GetBarControl();
        }
    }

    private void OnHostControlClick(object sender, EventArgs e)
    {
        // sender is the control clicked in the popup host; its command becomes this button's
        // command.
        SwitchCommand(((ICommandBarControl)sender).Command);
    }
}
