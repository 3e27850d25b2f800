/*
 * Command button backed by a BarButtonItem, optionally paired with an attached command bar that
 * supplies its drop-down. For a TriStateButton, clicking an item on the attached bar replaces the
 * button's command with that item's command through SetCommand, and UpdateState switches back to
 * the command given at construction once the current one becomes disabled or hidden. When the
 * parent bar's native item is a Bar, visibility is expressed through Enabled rather than the
 * link's Visible flag. AttachCommandBar may run before or after the item is created; both paths
 * enable the drop-down.
 */
using System;
using DevExpress.XtraEditors;
using DevExpress.Skins;
using DevExpress.Utils.Paint;
using DevExpress.XtraEditors.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Drawing.Design;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.Utils.Menu;
using DevExpress.XtraEditors.ViewInfo;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Registrator;
using DevExpress.XtraBars.Helpers;
using DevExpress.XtraBars.ViewInfo;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraBars.Ribbon.ViewInfo;
using DevExpress.Utils.Localization;
using DevExpress.XtraBars.Localization;
using Devart.Shell.Controls;

namespace Devart.Shell
{
  internal sealed class CommandBarButton : BarControlBase
  {
    private IInternalCommandBar attachedCommandBar;
    /// <summary>
    /// Kept so a tri-state button can fall back from a command chosen on the attached bar.
    /// </summary>
    private ICommand originalCommand;

    #region Constructors

    public CommandBarButton(IInternalCommandBar parentBar, CommandBarControlType type,
      ICommand command, int position)
      : base(parentBar, type, command, position)
    {
      originalCommand = command;
    }

    #endregion

    #region Properties

    public override bool CaptionVisible
    {
      get
      {
        // After creation the item's paint style is the source of truth: CaptionGlyph means the
        // caption is shown.
        if (barItem == null)
          return base.CaptionVisible;
        else
          return barItem.PaintStyle == BarItemPaintStyle.CaptionGlyph;
      }
      set
      {
        base.CaptionVisible = value;

        if (barItem != null)
        {
          if (value)
            barItem.PaintStyle = BarItemPaintStyle.CaptionGlyph;
          else
            barItem.PaintStyle = BarItemPaintStyle.Standard;
        }
      }
    }

    public override bool Visible
    {
      get
      {
        // On a Bar parent, hiding only disables the button, setting true changes nothing, and the
        // getter reports Enabled.
        if (parentBar.NativeItem is Bar)
          return Enabled;
        else
          return base.Visible;
      }
      set
      {
        if (parentBar.NativeItem is Bar)
        {
          if (!value)
            Enabled = false;
        }
        else
          base.Visible = value;
      }
    }

    #endregion

    public override void UpdateState(bool byDefault)
    {
      base.UpdateState(byDefault);

      // Only the default refresh copies the tooltip into the description.
      if (byDefault && barItem != null)
        BarItem.Description = ToolTip;

      if (command != null)
      {
        BarButtonItem buttonItem = (BarButtonItem)BarItem;
        // The style is switched to Check the first time the command becomes checked and is not
        // switched back here.
        if (!buttonItem.Down && command.Checked)
          buttonItem.ButtonStyle = BarButtonStyle.Check;
        buttonItem.Down = command.Checked;

        if (BarItem != null)
          BarItem.Visibility = command.Visible ? BarItemVisibility.Always : BarItemVisibility.Never;

        // Reverts a tri-state button to its original command when the chosen one becomes unusable;
        // the comparison against originalCommand prevents a loop through SetCommand, which itself
        // calls UpdateState.
        if ((!command.Enabled || !command.Visible) && Type == CommandBarControlType.TriStateButton
          && command != originalCommand)
          SetCommand(originalCommand);
      }
    }

    internal void AttachCommandBar(ICommandBar commandBar)
    {
      attachedCommandBar = commandBar as IInternalCommandBar;

      // Only tri-state buttons react to clicks on the attached bar by adopting the clicked
      // command.
      if (Type == CommandBarControlType.TriStateButton)
        attachedCommandBar.ItemClicked += new EventHandler(attachedCommandBar_ItemClicked);

      LinkAttachedCommandBar();
    }

    #region Private Methods

    protected override void CreateBarItem()
    {
      BarButtonItem button = new BarButtonItem(parentBar.BarManager, "");

      button.Name = command.Group + "." + command.Name;
      // The Id comes from the bar manager, and Tag maps the native item back to this wrapper.
      button.Id = parentBar.BarManager.GetNewItemId();
      button.Tag = this;
      button.AllowRightClickInMenu = false;
      if (type == CommandBarControlType.MRUListButton ||
        type == CommandBarControlType.TriStateButton ||
        type == CommandBarControlType.DropDownButton)
      {
        // These types get a drop-down arrow, but it stays disabled until a command bar is
        // attached.
        button.ButtonStyle = BarButtonStyle.DropDown;
        button.DropDownEnabled = false;
      }

      button.ItemClick += new ItemClickEventHandler(Button_Click);
      button.BeforePopup += new EventHandler(Button_BeforePopup);

      // A bar attached before creation enables the drop-down here; AttachCommandBar does it if
      // it runs after creation.
      if (attachedCommandBar != null)
        button.DropDownEnabled = true;

      BarItem = button;
      // The base setter returns early because showCaption is unchanged, but the override still
      // applies the paint style now that the item exists.
      CaptionVisible = showCaption;
    }

    private void LinkAttachedCommandBar()
    {
      if (attachedCommandBar == null || barItem == null)
        return;

      ((BarButtonItem)barItem).DropDownEnabled = true;
    }

    private void SetCommand(ICommand newCommand)
    {
      command = newCommand;

      ((BarButtonItem)BarItem).Name = command.Group + "." + command.Name;

      // The parent bar is told about the swap before the full refresh pulls text, image and state
      // from the new command.
      parentBar.UpdateCommand(this);
      UpdateState(true);
    }

    #endregion

    #region Events Implementation

    private void Button_Click(object sender, ItemClickEventArgs e)
    {
      // A drop-down button opens its popup through the persisted link on every click, before the
      // click is reported.
      if (type == CommandBarControlType.DropDownButton)
        ((BarButtonItemLink)LinkPersistInfo.Link).ShowPopup();

      // The executing flag blocks re-entrant click reporting while OnItemClicked runs, and finally
      // clears it even if the handler throws.
      if (!executing)
      {
        executing = true;
        try
        {
          parentBar.OnItemClicked(this);
        }
        finally
        {
          executing = false;
        }
      }
    }

    private void Button_BeforePopup(object sender, EventArgs e)
    {
      BarButtonItem button = (BarButtonItem)barItem;
      bool shown = false;
      // The attached bar may show its own popup and report that through the ref flag; in that case
      // the drop-down control is cleared and not reassigned.
      attachedCommandBar.OnBeforePopup(ref shown);
      if (shown)
      {
        button.DropDownControl = null;
        return;
      }

      // Otherwise the attached bar's native item becomes the drop-down control, assigned once and
      // then reused.
      if (button.DropDownControl == null)
        button.DropDownControl = (PopupControl)attachedCommandBar.NativeItem;
    }

    private void attachedCommandBar_ItemClicked(object sender, EventArgs e)
    {
      // The sender is the control clicked on the attached bar; its command becomes this button's
      // command.
      SetCommand(((ICommandBarControl)sender).Command);
    }

    #endregion
  }
}
