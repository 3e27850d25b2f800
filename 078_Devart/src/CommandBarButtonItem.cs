/*
 * Connects a command to a DevExpress BarButtonItem, including the drop-down and split-drop-down
 * styles. The button is built lazily in CreateBarItem, and AttachToCommandBar links a drop-down
 * bar whose popup is attached in HandleBeforePopup. In a split drop-down, a clicked entry's
 * command replaces the current one, and defaultCommand is kept to fall back on.
 */
using System;
using Devart.Shell;
using DevExpress.XtraBars;

internal sealed class CommandBarButtonItem : CommandBarItemBase
{
  private CommandBarContainer dropDownBar;

  private ICommand defaultCommand;

  public CommandBarButtonItem(CommandBarContainer bar, CommandBarControlType controlType, ICommand command, int position) : 
    base(bar, controlType, command, position)
  {
    this.defaultCommand = command;
  }

  public override bool CaptionVisible
  {
    get
    {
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
        if (value) { barItem.PaintStyle = BarItemPaintStyle.CaptionGlyph; }
        else { barItem.PaintStyle = BarItemPaintStyle.Standard; }
      }
    }
  }

  public override bool Visible
  {
    get
    {
      // When the parent bar's native item is a Bar, visibility is read from and written to
      // Enabled, so hiding disables the button.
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
          Enabled = false; // Hiding only
      }
      else
        base.Visible = value;
    }
  }

  public override void UpdateState(bool byDefault)
  {
    base.UpdateState(byDefault);
    if ((byDefault) && (barItem != null))
      BarItem.Description = ToolTip;

    if (command != null)
    {
      BarButtonItem m = (BarButtonItem)BarItem;
      // The button switches to check style the first time the command becomes checked; after that,
      // Down mirrors Checked on every update.
      if ((!m.Down) && (command.Checked))
        m.ButtonStyle = BarButtonStyle.Check;
      m.Down = command.Checked;
      // Example: if a split drop-down shows a picked command that then becomes disabled or hidden,
      // it swaps back to defaultCommand; the default itself is never swapped out.
      if (((!command.Enabled || !command.Visible) && (Type == CommandBarControlType.SplitDropDown)) && (command != defaultCommand))
        SelectCommand(defaultCommand);
    }
  }

  internal void AttachToCommandBar(ICommandBar commandBar)
  {
    dropDownBar = (commandBar as CommandBarContainer);

    if (Type == CommandBarControlType.SplitDropDown)
      dropDownBar.ItemClicked += new EventHandler(HandleDropDownItemClicked);

    EnableDropDown();
  }

  private void EnableDropDown()
  {
    if ((this.dropDownBar == null) || (barItem == null))
      return;
    ((BarButtonItem)barItem).DropDownEnabled = true;
  }

  // Используется для SplitDropDown
  private void SelectCommand(ICommand cmd)
  {
    this.command = cmd;
    // The item is renamed and the parent bar notified, then a default refresh makes the caption,
    // glyph and tooltip follow the new command.
    BarItem.Name = this.command.Group + "." + this.command.Name;
    parentBar.UpdateCommand(this);
    UpdateState(true);
  }

  protected override void CreateBarItem()
  {
    BarButtonItem button = new BarButtonItem(parentBar.BarManager, "");
    button.Name = command.Group + "." + command.Name;
    button.Id = parentBar.BarManager.GetNewItemId();
    button.Tag = this;
    // Drop-down styles start with the arrow disabled; it is enabled only once a drop-down bar is
    // known, either here or in EnableDropDown.
    if (controlType == CommandBarControlType.SplitButton || controlType == CommandBarControlType.SplitDropDown || controlType == CommandBarControlType.DropDownButton)
    {
      button.ButtonStyle = BarButtonStyle.DropDown;
      button.DropDownEnabled = false;
    }

    button.ItemClick += new ItemClickEventHandler(HandleItemClick);

    button.BeforePopup += new EventHandler(HandleBeforePopup);

    if (this.dropDownBar != null)
      button.DropDownEnabled = true;
    CaptionVisible = captionVisible;
    SetBarItem(button);
  }

  private void HandleItemClick(object sender, ItemClickEventArgs e)
  {
    if (this.controlType == CommandBarControlType.DropDownButton)
      ((BarButtonItemLink)LinkPersistInfo.Link).ShowPopup();

    // isClicking stops a nested click from reaching OnItemClicked while one is being handled;
    // finally resets it even if the handler throws.
    if (!this.isClicking)
    {
      this.isClicking = true;
      try
      {
        parentBar.OnItemClicked(this);
      }
      finally
      {
        this.isClicking = false;
      }
    }
  }

  private void HandleBeforePopup(object sender, EventArgs e)
  {
    BarButtonItem button = (BarButtonItem)barItem;

    bool cancel = false;
    // The drop-down bar may cancel; clearing DropDownControl then keeps the popup from opening,
    // otherwise its native popup is attached once and reused.
    dropDownBar.OnBeforePopup(ref cancel);
    if (cancel)
      button.DropDownControl = null;
    else
    {
      if (button.DropDownControl == null)
        button.DropDownControl = (PopupControl)dropDownBar.NativeItem;
    }
  }

  private void HandleDropDownItemClicked(object sender, EventArgs e)
  {
    SelectCommand(((ICommandBarControl)sender).Command);
  }
}
