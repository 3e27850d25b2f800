/*
 * Wraps a single command in a DevExpress bar button and keeps that button in step with the
 * command. The base class's GetBarItem creates the button on first use through CreateBarItem.
 * Drop-down style buttons get their popup from a second command bar given to AttachToBar. For
 * PopupMenu buttons, clicking a control in that bar rebinds the button to the clicked control's
 * command, and Refresh switches back to the construction-time command once the rebound one is
 * disabled or hidden. Clicks on the button are passed to the parent bar's RaiseClickEvent.
 */
using System;

using Devart.Shell;

using DevExpress.XtraBars;

/// <summary>
/// Exposes the properties, methods, and events of the commandbar button control objects. These include buttons on command bars and toolbars.
/// </summary>
internal sealed class CommandBarButtonControl : CommandBarControlBase
{
  /// <summary>
  /// Set while RaiseClickEvent runs, so an ItemClick raised from inside that call is not passed to
  /// the parent bar again.
  /// </summary>
  private bool _eventing;
  /// <summary>
  /// Bar shown as this button's drop-down; null until AttachToBar runs.
  /// </summary>
  private CommandBar _attachedBar;
  /// <summary>
  /// Command given to the constructor, kept so that a PopupMenu button can return to it after
  /// ApplyCommand has rebound the button.
  /// </summary>
  private ICommand _default;

  #region Constructor

  public CommandBarButtonControl(CommandBar parentBar, CommandBarControlType type, ICommand command, int position)
    : base(parentBar, type, command, position)
  {
    _default = command;
  }

  #endregion Constructor

  #region Properties

  /// <summary>
  /// Gets a display mode indicating the style of button displayed.
  /// </summary>
  /// <value>A <b>Boolean</b> value.</value>
  public override bool IsStyleText
  {
    get
    {
      // SetFlatStyle(true) sets CaptionInMenu, so a flat-styled button reports false here.
      if (_controlItem == null)
        return base.IsStyleText;
      else
        return _controlItem.PaintStyle != BarItemPaintStyle.CaptionInMenu;
    }
  }

  public override void SetFlatStyle(bool value)
  {
    base.SetFlatStyle(value);
    if (_controlItem != null)
    {
      if (value)
        _controlItem.PaintStyle = BarItemPaintStyle.CaptionInMenu;
      else
        _controlItem.PaintStyle = BarItemPaintStyle.Standard;
    }
  }

  /// <summary>
  /// Gets whether the command bar button control is enabled.
  /// </summary>
  /// <value><b>Boolean</b> value.</value>
  public override bool IsEnabledInBar
  {
    get
    {
      if (_parentBar.Control is Bar)
        return Enabled;
      return base.IsEnabledInBar;
    }
  }

  public override void SetEnabledInBar(bool value)
  {
    // On a toolbar only false is applied; a true value leaves Enabled as it is. Base Refresh sets
    // Enabled from the command just before it calls this method.
    if (_parentBar.Control is Bar)
    {
      if (!value)
        Enabled = false;
    }
    else
      base.SetEnabledInBar(value);
  }

  #endregion Properties

  #region Methods

  public override void Refresh(bool fullUpdate)
  {
    base.Refresh(fullUpdate);
    if (fullUpdate && _controlItem != null)
      GetBarItem().Description = ToolTip;

    if (_command != null)
    {
      // GetBarItem creates the item if it does not exist yet, and CreateBarItem always builds a
      // BarButtonItem, so the cast holds.
      BarButtonItem control = (BarButtonItem)GetBarItem();
      // Check style is set the first time the command is checked while the button is up, and it is
      // not set back when the command is later unchecked.
      if (!control.Down && _command.Checked)
        control.ButtonStyle = BarButtonStyle.Check;

      control.Down = _command.Checked;
      if (!_command.Enabled || !_command.Visible)
      {
        // ApplyCommand calls Refresh(true) again, but _command then equals _default, so this
        // branch does not repeat.
        if (Type == CommandBarControlType.PopupMenu && _command != _default)
          ApplyCommand(_default);
      }
    }
  }

  internal void AttachToBar(ICommandBar bar)
  {
    _attachedBar = bar as CommandBar;
    // Only PopupMenu buttons listen for clicks on the attached bar, so only they swap commands.
    if (Type == CommandBarControlType.PopupMenu)
      _attachedBar.AddControlClick(new EventHandler(AttachedBar_ControlClick));
    EnableDropDown();
  }

  protected override void CreateBarItem()
  {
    BarButtonItem item = new BarButtonItem(_parentBar.DockManager, "");
    item.Name = _command.Group + "." + _command.Name;
    item.Id = _parentBar.DockManager.GetNewItemId();
    item.Tag = this;
    // Drop-down types start with the drop-down disabled. EnableDropDown or the check below turns
    // it on once a bar is attached.
    if (_type == CommandBarControlType.GalleryPopupMenu || _type == CommandBarControlType.PopupMenu || _type == CommandBarControlType.SplitPopupMenu)
    {
      item.ButtonStyle = BarButtonStyle.DropDown;
      item.DropDownEnabled = false;
    }
    item.ItemClick += new ItemClickEventHandler(ControlClick);
    item.BeforePopup += new EventHandler(ControlBeforePopup);
    // Handles the case where AttachToBar ran before the item was created.
    if (_attachedBar != null)
      item.DropDownEnabled = true;
    SetFlatStyle(_captionVisible);
    // SetBarItem stores the item, names it from the command and raises the changed event.
    base.SetBarItem(item);
  }

  private void EnableDropDown()
  {
    if (_attachedBar == null || _controlItem == null)
      return;
    ((BarButtonItem)_controlItem).DropDownEnabled = true;
  }

  private void ApplyCommand(ICommand command)
  {
    _command = command;
    BarButtonItem control = (BarButtonItem)GetBarItem();
    control.Name = _command.Group + "." + _command.Name;
    // After rebinding, the parent bar updates this control and Refresh(true) copies the new
    // command's caption, icon and tooltip onto the button.
    _parentBar.FillControlType(this);
    Refresh(true);
  }

  private void ControlClick(object sender, ItemClickEventArgs e)
  {
    // For a split button, a click on the main part also opens the popup through the persisted
    // link.
    if (_type == CommandBarControlType.SplitPopupMenu)
      ((BarButtonItemLink)PersistInfo.Link).ShowPopup();
    if (!_eventing)
    {
      _eventing = true;
      try
      {
        _parentBar.RaiseClickEvent(this);
      }
      finally
      {
        // Resetting in finally keeps the guard from staying set if a click handler throws.
        _eventing = false;
      }
    }
  }

  private void ControlBeforePopup(object sender, EventArgs e)
  {
    BarButtonItem control = (BarButtonItem)_controlItem;
    bool enabled = false;
    // If UpdateControl sets the flag, the drop-down control is removed. Otherwise the attached
    // bar's control is used as the popup, and it is assigned only once.
    _attachedBar.UpdateControl(ref enabled);
    if (enabled)
      control.DropDownControl = null;
    else
      if (control.DropDownControl == null)
        control.DropDownControl = (PopupControl)_attachedBar.Control;
  }

  private void AttachedBar_ControlClick(object sender, EventArgs e)
  {
    // The sender is the control clicked in the attached bar.
    ApplyCommand(((ICommandBarControl)sender).Command);
  }

  #endregion Methods
}
