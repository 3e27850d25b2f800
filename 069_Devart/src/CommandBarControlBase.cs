using System;
using System.Windows.Forms;

using DevExpress.XtraBars;

using Devart.Shell;

/// <summary>
/// Represents an abstract base class for command bar controls.
/// </summary>
internal abstract partial class CommandBarControlBase : CommandControl
{
  protected CommandBar _parentBar;
  protected CommandBarControlType _type;
  protected ICommand _command;
  private int _position = -1;
  private IShortcutTableEntry _shortcut;
  private LinkPersistInfo _persistInfo;
  private BarItemLink _barLink;
  protected BarItem _controlItem;
  protected bool _captionVisible;
  private EventHandler _changed;

  #region Constructor

  public CommandBarControlBase(CommandBar parentBar, CommandBarControlType type, ICommand command, int position)
  {
    _parentBar = parentBar;
    _type = type;
    _command = command;
    _position = position;
  }

  #endregion Constructor

  #region Properties

  internal virtual bool HasBarItem
  {
    get { return _controlItem != null; }
  }

  /// <summary>
  /// Gets or sets the caption text displayed on the command bar control object.
  /// </summary>
  /// <value><b>String</b> object indicating the display caption text
  /// of the command bar control object.</value>
  public virtual string Caption
  {
    get { return GetBarItem().Caption; }
    set { GetBarItem().Caption = value; }
  }

  /// <summary>
  /// Gets or sets whether the caption of a command bar control is displayed.
  /// </summary>
  /// <value><b>Boolean</b> value.</value>
  bool ICommandBarControl.CaptionVisible
  {
    get { return _captionVisible; }
    set
    {
      if (_captionVisible != value)
      {
        _captionVisible = value;
        // Menu captions drop '&' mnemonic markers once captions become visible.
        if (_captionVisible && _parentBar.Type == CommandBarType.Menu)
          Caption = Caption.Replace("&", "");
      }
    }
  }

  /// <summary>
  /// Gets the ICommand object bound to the command bar control.
  /// </summary>
  public virtual ICommand Command
  {
    get { return _command; }
  }

  /// <summary>
  /// Gets or sets whether the command bar control is enabled.
  /// </summary>
  /// <value><b>Boolean</b> value.</value>
  public virtual bool Enabled
  {
    get { return GetBarItem().Enabled; }
    set { GetBarItem().Enabled = value; }
  }

  /// <summary>
  /// Gets the position on the command bar where the command bar control is located.
  /// </summary>
  /// <value><b>Integer</b> value indicating the position where
  /// the command bar control is located.</value>
  public virtual int Position
  {
    get { return _position; }
    set { throw new InvalidOperationException("Position changing is not allowed."); }
  }

  /// <summary>
  /// Gets or sets the shortcut for the command bar control.
  /// </summary>
  /// <value>An object of <b><see cref="IShortcutTableEntry"/></b>that represents the shortcut of a command bar.</value>
  public virtual IShortcutTableEntry Shortcut
  {
    get { return _shortcut; }
    set
    {
      _shortcut = value;
      if (_controlItem != null)
      {
        if (_shortcut != null)
          _controlItem.ItemShortcut = new BarShortcut((Keys)_shortcut.FirstKey, (Keys)_shortcut.SecondKey);
        else
          _controlItem.ItemShortcut = null;
      }
    }
  }

  /// <summary>
  /// Gets or sets the descriptive status text displayed.
  /// </summary>
  /// <value>The hint text to be displayed during a command bar.</value>
  public virtual string ToolTip
  {
    get { return GetBarItem().Hint; }
    set { GetBarItem().Hint = value; }
  }

  /// <summary>
  /// Gets the type of command bar control.
  /// </summary>
  /// <value><b>CommandBarControlType</b> value.</value>
  public virtual CommandBarControlType Type
  {
    get { return _type; }
  }

  /// <summary>
  /// Gets or sets whether the command bar control is visible.
  /// </summary>
  /// <value><b>Boolean</b> value.</value>
  bool ICommandBarControl.Visible
  {
    get
    {
      // The live link takes priority; after that the persisted layout link, then its stored flag;
      // with neither, the control counts as hidden.
      if (_barLink != null)
        return _barLink.Visible;

      if (_persistInfo != null)
      {
        if (_persistInfo.Link != null)
          return _persistInfo.Link.Visible;
        return _persistInfo.Visible;
      }

      return false;
    }
    set
    {
      // Both the live link and the persisted state are updated, so visibility survives a layout
      // save.
      if (_barLink != null)
        _barLink.Visible = value;

      if (_persistInfo != null)
      {
        _persistInfo.Visible = value;
        if (_persistInfo.Link != null)
          _persistInfo.Link.Visible = value;
      }
    }
  }

  /// <summary>
  /// Gets the command bar containing the command bar control.
  /// </summary>
  /// <value><b>ICommandBar</b> object.</value>
  public virtual ICommandBar ParentBar
  {
    get { return _parentBar; }
  }

  public virtual bool HasLink
  {
    get { return (PersistInfo != null || BarLink != null); }
  }

  bool CommandControl.IsLinked()
  {
    return HasLink;
  }

  public LinkPersistInfo PersistInfo
  {
    get { return _persistInfo; }
  }

  LinkPersistInfo CommandControl.GetPersistInfo()
  {
    return PersistInfo;
  }

  public void SetPersistInfo(LinkPersistInfo persistInfo)
  {
    _persistInfo = persistInfo;
  }

  public BarItemLink BarLink
  {
    get { return _barLink; }
  }

  BarItemLink CommandControl.GetBarLink()
  {
    return BarLink;
  }

  public void SetBarLink(BarItemLink barLink)
  {
    _barLink = barLink;
  }

  /// <summary>
  /// Creates the bar item lazily; the base CreateBarItem does nothing, so this can return null.
  /// </summary>
  public BarItem GetBarItem()
  {
    if (_controlItem == null)
      CreateBarItem();
    return _controlItem;
  }

  BarItem CommandControl.GetBarItem()
  {
    return GetBarItem();
  }

  public void SetBarItem(BarItem controlItem)
  {
    _controlItem = controlItem;
    // The item name is Group.Name, so a layout can find the item by its command.
    if (_controlItem != null && _command != null)
      _controlItem.Name = _command.Group + "." + _command.Name;
    if (_changed != null)
      _changed.Invoke(this, EventArgs.Empty);
  }

  /// <summary>
  /// Sets an indicator that specifies whether the command bar control begins a group of controls.
  /// </summary>
  /// <param name="value">True indicates that this command bar control begins a group of controls, otherwise False.</param>
  public virtual void SetBeginGroup(bool value)
  {
    if (PersistInfo != null)
      PersistInfo.BeginGroup = value;
    else
      if (BarLink != null)
        BarLink.BeginGroup = value;
  }

  void CommandControl.SetBeginGroup(bool value)
  {
    SetBeginGroup(value);
  }

  #endregion Properties

  #region Methods

  protected virtual void CreateBarItem()
  {
  }

  public virtual void OnDetached()
  {
  }

  /// <summary>
  /// Unlinked controls are skipped, so no bar item is created for them.
  /// </summary>
  public virtual void Refresh(bool fullUpdate)
  {
    if (_command == null || !HasLink)
      return;

    Enabled = _command.Enabled;
    // The command's Visible value drives the in-bar enabled state.
    SetEnabledInBar(_command.Visible);
    if (fullUpdate)
    {
      if (GetBarItem() != null)
        GetBarItem().Glyph = _command.Icon;

      string text = _command.Text;
      if (_captionVisible && _parentBar.Type == CommandBarType.Menu)
        text = text.Replace("&", "");
      Caption = text;
      ToolTip = _command.ToolTip;
    }
    else
      if ((_command.Behaviour & CommandBarControlBehaviour.RuntimeUserDefined) != CommandBarControlBehaviour.None)
      {
        if (!string.IsNullOrEmpty(_command.Text))
          Caption = _command.Text;
        if (!string.IsNullOrEmpty(_command.ToolTip))
          ToolTip = _command.ToolTip;
      }
  }

  void CommandControl.Refresh(bool fullUpdate)
  {
    Refresh(fullUpdate);
  }

  #endregion Methods

  #region Events

  public void AddChanged(EventHandler handler)
  {
    _changed += handler;
  }

  void CommandControl.AddChanged(EventHandler handler)
  {
    AddChanged(handler);
  }

  public void RemoveChanged(EventHandler handler)
  {
    _changed -= handler;
  }

  void CommandControl.RemoveChanged(EventHandler handler)
  {
    RemoveChanged(handler);
  }

  #endregion Events
}
