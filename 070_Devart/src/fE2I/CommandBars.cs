/*
 * Wraps DevExpress bars behind the shell's ICommandBar contract. CommandBarBase keeps an ordered
 * SEGQ of dE6h controls, turns each one into a bar item link once the bar is created, and routes
 * clicks and status updates to the command service. MenuCommandBar lives as a submenu control
 * inside a named parent bar and builds its controls on its first BeforePopup, refilling a list
 * command's items on each opening. PopupCommandBar owns a PopupMenu: shown with a context
 * collection, it fills itself from the command bar service and deletes those contents at close-up,
 * and ContextSubMenuCommandBar nests submenus in it and forwards command routing to it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Skins;
using DevExpress.Utils.Drawing;
using DevExpress.XtraBars;
using DevExpress.XtraBars.ToolbarForm;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.Registrator;
using Devart.Shell;
using Devart.Shell.Studio;

namespace fE2I
{
  /// <summary>
  /// Subclasses supply CreateBarControl and Visible, and those with a DevExpress container also
  /// supply the LinksPersistInfo and BarItemLinks that link insertion and removal write to.
  /// </summary>
  internal abstract class CommandBarBase : GEjm, ICommandBar
  {
    protected string barName;
    protected string barDisplayName;
    protected CommandBarType barType;
    protected Visibility barVisibility;
    protected BarManager barManager;
    /// <summary>
    /// DevExpress object behind the bar. The base Created is true once it is set, and NativeItem
    /// builds it on first read.
    /// </summary>
    protected object nativeItem;

    #region Fields and events

    protected Guid barId = Guid.Empty;
    /// <summary>
    /// Controls in bar order. Link placement, begin-group marks and shortcut updates all find a
    /// control's neighbours by its index here.
    /// </summary>
    protected SEGQ controls = new SEGQ();
    /// <summary>
    /// Backing delegates for Popup and ItemClicked, swapped atomically by the custom event
    /// accessors below.
    /// </summary>
    private EventHandler popupHandler;
    private EventHandler itemClickedHandler;

    public abstract bool Visible { get; set; }

    #endregion

    #region Constructors

    public CommandBarBase(BarManager mgr, CommandBarType type, string name, string displayName, Guid id)
    {
      barManager = mgr;
      barType = type;
      barName = name;
      barDisplayName = displayName;
      barId = id;
    }
    #endregion Constructors

    /// <summary>
    /// AddControl skips a null result, while the subclasses shown throw ArgumentException for
    /// control types they do not support.
    /// </summary>
    protected abstract dE6h CreateBarControl(ICommand command, CommandBarControlType controlType, int position);

    /// <summary>
    /// Gate for building links: CreateControlItem does nothing while this is false, so controls
    /// added earlier are linked only by a later CreateControls.
    /// </summary>
    protected virtual bool Created
    {
      get { return nativeItem != null; }
    }

    /// <summary>
    /// NativeItem calls this while nativeItem is null, so a subclass must either set nativeItem
    /// itself or override this method to avoid NotSupportedException.
    /// </summary>
    protected virtual void CreateNativeItem()
    {
      throw new NotSupportedException();
    }

    /// <summary>
    /// Links a control once, placing it after its created predecessor and refreshing the
    /// begin-group marks on it and on its successor. It skips controls that are already created and
    /// bars that are not.
    /// </summary>
    protected virtual void CreateControlItem(dE6h ctrl)
    {
      if (!Created || ctrl.IsCreated)
        return;

      int index = controls.fEGh(ctrl);
      var prevCtrl = (dE6h)controls[index - 1];
      var nextCtrl = (dE6h)controls[index + 1];

      int insPos = GetInsertPosition(ctrl, prevCtrl);
      InsertItemLink(ctrl, insPos);

      UpdateBeginGroups(ctrl, prevCtrl, nextCtrl);
      ctrl.UpdateState(true);
    }


    /// <summary>
    /// Before the main form has a window handle, the link is kept as LinkPersistInfo instead of a
    /// live link. RemoveControlLink checks the two in the same order to undo whichever one was
    /// made.
    /// </summary>
    protected virtual void InsertItemLink(dE6h ctrl, int linkIndex)
    {
      var c = ServiceManager.GetService<IMainForm>() as Control;
      if (c != null && c.IsHandleCreated)
        ctrl.BarItemLink = BarItemLinks.Insert(linkIndex, ctrl.BarItem);
      else
      {
        ctrl.LinkPersistInfo = new LinkPersistInfo(ctrl.BarItem);
        LinksPersistInfo.Insert(linkIndex, ctrl.LinkPersistInfo);
      }
    }

    protected virtual void ClearLinks()
    {
      for (int ind = controls.Count - 1; ind >= 0; ind--)
        RemoveControlLink((dE6h)controls[ind]);
    }

    protected virtual void RemoveControlLink(dE6h ctrl)
    {
      if (ctrl.BarItemLink != null)
      {
        BarItemLinks.Remove(ctrl.BarItemLink);
        ctrl.BarItemLink = null;
      }
      else if (ctrl.LinkPersistInfo != null)
      {
        LinksPersistInfo.Remove(ctrl.LinkPersistInfo);
        ctrl.LinkPersistInfo = null;
      }
    }

    protected void RaisePopup()
    {
      if (popupHandler != null)
        popupHandler(this, EventArgs.Empty);
    }

    /// <summary>
    /// Each control that has a command gets the entry from the first table, in TEGx order, whose
    /// FindEntry matches, or null if no table matches. Controls without a command keep their
    /// shortcut.
    /// </summary>
    protected void UpdateShortcuts()
    {
      var shortcutTables = iEGn.TEGx();

      for (int i = 0; i < controls.Count; i++)
      {
        var bar = (dE6h)controls[i];
        var cmd = bar.Command;

        if (cmd != null)
        {
          IShortcutTableEntry entry = null;

          for (int j = 0; j < shortcutTables.Count; j++)
          {
            var se = ((IShortcutTable)shortcutTables[j]).FindEntry(cmd);
            if (se != null)
            {
              entry = se;
              break;
            }
          }

          bar.Shortcut = entry;
        }
      }
    }


    /// <summary>
    /// Returns 0 when there is no predecessor. Otherwise it returns one past the last created
    /// control seen before a created control, other than prevCtrl, whose Position is equal or
    /// higher. Example: created A (100), uncreated prevCtrl B (150), the new control (200), created
    /// D (300): A sets 1, B and the new control are skipped, and D stops the scan, giving 1.
    /// </summary>
    private int GetInsertPosition(dE6h ctrl, dE6h prevCtrl)
    {
      int res = 0;
      if (prevCtrl != null)
      {
        for (int i = 0; i < controls.Count; i++)
        {
          var c = (dE6h)controls[i];

          if (c.IsCreated)
          {
            if (c.Position >= ctrl.Position && c != prevCtrl)
              break;

            res = i + 1;
          }
        }
      }

      return res;
    }

    /// <summary>
    /// Groups are hundreds of Position. A control begins a group when its Position / 100 differs
    /// from its predecessor's, so 205 after 190 begins a group and 150 after 120 does not. A first
    /// control never begins one, and the next control is recomputed because its neighbour changed.
    /// </summary>
    protected void UpdateBeginGroups(dE6h ctrl, dE6h prevCtrl, dE6h nextCtrl)
    {
      if (ctrl == null)
        return;

      ctrl.SetBeginGroup(prevCtrl != null && ctrl.Position / 100 != prevCtrl.Position / 100);

      if (nextCtrl != null)
        nextCtrl.SetBeginGroup(ctrl.Position / 100 != nextCtrl.Position / 100);
    }

    protected void UpdateControl(dE6h ctrl)
    {
      if (ctrl == null || !ctrl.IsCreated)
        return;

      UpdateCommand(ctrl);
      ctrl.UpdateState(false);
    }

    public virtual string Name { get { return barName; } }
    public virtual string DisplayName { get { return barDisplayName; } }
    public virtual Guid Id { get { return barId; } }
    public virtual string ParentName { get { return null; } }

    public virtual CommandBarType Type { get { return barType; } }

    public virtual Visibility Visibility
    {
      get { return barVisibility; }
      set { barVisibility = value; }
    }

    public virtual ICommandBarControlCollection Controls { get { return controls; } }

    /// <summary>
    /// The control joins the collection even before the bar is created, gets a link if the bar is
    /// created, and is then registered with its command. A non-null command must implement
    /// ICommandEx, or the cast throws.
    /// </summary>
    public virtual ICommandBarControl AddControl(ICommand command, CommandBarControlType controlType, int position)
    {
      var ctrl = CreateBarControl(command, controlType, position);
      if (ctrl != null)
      {
        controls.oEGk(ctrl);
        CreateControlItem(ctrl);

        if (command != null)
          ((ICommandEx)command).AddControl(ctrl);
      }

      return ctrl;
    }

    /// <summary>
    /// Null controls and controls of another bar are rejected with ArgumentException. Otherwise the
    /// control is unlinked, removed from the collection and its command, and begin-group marks are
    /// recomputed around the gap.
    /// </summary>
    public virtual void RemoveControl(ICommandBarControl control)
    {
      if (control == null)
        throw new ArgumentException("Control cannot be null.");

      if (control.ParentBar != this)
        throw new ArgumentException("Specified control does not belong to the current command bar.");

      var ctrl = ((dE6h)control);
      RemoveControlLink(ctrl);

      // The index is read before removal, so afterwards controls[index] is the former next control
      // and index - 1 is the former previous one.
      int index = controls.fEGh(control);

      controls.sEGI(control);
      if (control.Command != null)
        ((ICommandEx)control.Command).RemoveControl(control);

      UpdateBeginGroups((dE6h)controls[index], (dE6h)controls[index - 1], (dE6h)controls[index + 1]);
    }

    /// <summary>
    /// Hides the bar, detaches every control from its command, drops all links, empties the
    /// collection, and unregisters the bar from ServiceManager.CommandBars if it is listed there.
    /// </summary>
    public virtual void Delete()
    {
      Visible = false;

      foreach (dE6h ctrl in controls)
      {
        if (ctrl.Command != null)
          ((ICommandEx)ctrl.Command).RemoveControl(ctrl);
      }
      ClearLinks();
      controls.Clear();

      var list = (IList)ServiceManager.CommandBars;
      if (list.Contains(this))
        list.Remove(this);
    }

    public virtual void ShowPopup(Point pt, ICommandTarget target)
    {
      throw new NotSupportedException();
    }

    public event EventHandler Popup
    {
      // Lock-free add: Delegate.Combine is retried until CompareExchange finds the field unchanged
      // since it was read, so concurrent subscribers are not lost. The other three accessors use
      // the same loop.
      add
      {
        EventHandler oldHandler;
        EventHandler newHandler = popupHandler;
        do
        {
          oldHandler = newHandler;
          newHandler = (EventHandler)Delegate.Combine(oldHandler, value);
          newHandler = Interlocked.CompareExchange(ref popupHandler, newHandler, oldHandler);
        } while (newHandler != oldHandler);
      }

      remove
      {
        EventHandler oldHandler;
        EventHandler newHandler = popupHandler;
        do
        {
          oldHandler = newHandler;
          newHandler = (EventHandler)Delegate.Remove(oldHandler, value);
          newHandler = Interlocked.CompareExchange(ref popupHandler, newHandler, oldHandler);
        } while (newHandler != oldHandler);
      }
    }

    public virtual BarManager BarManager
    {
      get { return barManager; }
    }

    /// <summary>
    /// The base bar has no container, so both return null. Subclasses return their submenu's or
    /// popup's collections.
    /// </summary>
    public virtual LinksInfo LinksPersistInfo { get { return null; } }
    public virtual BarItemLinkCollection BarItemLinks { get { return null; } }

    public virtual object NativeItem
    {
      get
      {
        if (nativeItem == null)
          CreateNativeItem();

        return nativeItem;
      }
    }

    /// <summary>
    /// Controls are linked in collection order. Each call skips controls already created, so it can
    /// run before every popup.
    /// </summary>
    public virtual void CreateControls()
    {
      for (int i = 0; i < controls.Count; i++)
        CreateControlItem((dE6h)controls[i]);
    }

    public virtual void UpdateControls()
    {
      for (int i = controls.Count - 1; i >= 0; i--)
        UpdateControl(controls[i] as dE6h);
    }

    /// <summary>
    /// A control without a command reports Invisible. Otherwise the control is prepared, and its
    /// status comes from the global command target with a null argument.
    /// </summary>
    public virtual CommandStatus UpdateCommand(ICommandBarControl control)
    {
      if (control.Command == null)
        return CommandStatus.Invisible;

      ((dE6h)control).PrepareForUpdate();
      return ((ICommandTarget)ServiceManager.Commands).UpdateCommand(control.Command, null);
    }

    public virtual CommandStatus InvokeCommand(ICommandBarControl control)
    {
      return (control.Command == null) ? CommandStatus.Invisible : ((ICommandTarget)ServiceManager.Commands).InvokeCommand(control.Command, null);
    }

    /// <summary>
    /// ItemClicked receives the clicked control as its sender, not the bar. The command runs after
    /// those handlers, and its status is read again so the control shows any change the command
    /// made.
    /// </summary>
    public virtual void OnItemClicked(dE6h ctrl)
    {
      if (itemClickedHandler != null)
        itemClickedHandler(ctrl, EventArgs.Empty);

      InvokeCommand(ctrl);
      UpdateCommand(ctrl);
      ctrl.UpdateState(false);
    }

    public virtual void OnBeforePopup(ref bool processed) { }

    public event EventHandler ItemClicked
    {
      add
      {
        EventHandler oldHandler;
        EventHandler newHandler = itemClickedHandler;
        do
        {
          oldHandler = newHandler;
          newHandler = (EventHandler)Delegate.Combine(oldHandler, value);
          newHandler = Interlocked.CompareExchange(ref itemClickedHandler, newHandler, oldHandler);
        } while (newHandler != oldHandler);
      }

      remove
      {
        EventHandler oldHandler;
        EventHandler newHandler = itemClickedHandler;
        do
        {
          oldHandler = newHandler;
          newHandler = (EventHandler)Delegate.Remove(oldHandler, value);
          newHandler = Interlocked.CompareExchange(ref itemClickedHandler, newHandler, oldHandler);
        } while (newHandler != oldHandler);
      }
    }
  }

  /// <summary>
  /// Submenu bar whose nativeItem is the Menu control it adds to the parent bar, so its visibility
  /// and links are those of that control's BarSubItem.
  /// </summary>
  internal class MenuCommandBar : CommandBarBase
  {
    protected string parentBarName;
    protected ICommand menuCommand;
    /// <summary>
    /// Set on the first BeforePopup and returned as Created, so no control of this menu is linked
    /// before the menu first opens.
    /// </summary>
    protected bool controlsCreated;

    /// <summary>
    /// A null parent cancels construction with OperationCanceledException. The menu control's bar
    /// item is configured now if it exists, or else when its BarItemCreated event fires.
    /// </summary>
    public MenuCommandBar(BarManager manager, ICommandBar parentBar, string name, string displayName, int position, ICommand command, Guid id)
      : base(manager, CommandBarType.Menu, name, displayName, id)
    {
      if (parentBar == null)
        throw new OperationCanceledException();

      menuCommand = command;

      parentBarName = parentBar.Name;

      var ctrl = parentBar.AddControl(command, CommandBarControlType.Menu, position) as UEfE;
      ctrl.DEfQ(this);

      if (ctrl.Created)
        OnBarItemCreated(ctrl, EventArgs.Empty);
      else
        ctrl.BarItemCreated += OnBarItemCreated;

      if (parentBarName == "CRMainMenu")
        ((BarCustomContainerItem)(BarSubItem)ctrl.BarItem).CloseUp += OnMenuCloseUp;

      nativeItem = ctrl;
    }

    public override string ParentName { get { return parentBarName; } }

    public override bool Visible
    {
      get { return ((UEfE)nativeItem).Visible; }
      set { ((UEfE)nativeItem).Visible = value; }
    }

    public override LinksInfo LinksPersistInfo { get { return ((BarLinkContainerItem)(BarSubItem)((UEfE)nativeItem).BarItem).LinksPersistInfo; } }
    public override BarItemLinkCollection BarItemLinks { get { return ((BarCustomContainerItem)(BarSubItem)((UEfE)nativeItem).BarItem).ItemLinks; } }
    
    protected override bool Created
    {
      get { return controlsCreated; }
    }

    protected override dE6h CreateBarControl(ICommand command, CommandBarControlType controlType, int position)
    {
      dE6h res;

      switch (controlType)
      {
      case CommandBarControlType.Button: res = new mE6A(this, controlType, command, position); break;
      case CommandBarControlType.Menu: res = new xEfI(this, controlType, command, position); break;
      default: throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, "Controls of type '{0}' are not supported.", controlType.ToString()));
      }

      return res;
    }

    /// <summary>
    /// Clears the submenu's links and also removes this menu's own control from the parent bar,
    /// found by name, if that bar is still registered.
    /// </summary>
    protected override void ClearLinks()
    {
      var item = (UEfE)nativeItem;
      ((BarLinkContainerItem)(BarSubItem)item.BarItem).ClearLinks();
      var toolbar = ServiceManager.CommandBars[parentBarName];
      if (toolbar != null)
        toolbar.RemoveControl(item);
    }

    /// <summary>
    /// The finally clears PopupMenuVisible even when the command throws, except for xEfI controls,
    /// which CreateBarControl makes for Menu entries.
    /// </summary>
    public override void OnItemClicked(dE6h ctrl)
    {
      try
      {
        base.OnItemClicked(ctrl);
      }
      finally
      {
        if (!(ctrl is xEfI))
          ((iEGn)ServiceManager.CommandBars).PopupMenuVisible = false;
      }
    }

    /// <summary>
    /// The popup flag is cleared only when no link is pressed at close-up.
    /// </summary>
    private void OnMenuCloseUp(object sender, EventArgs e)
    {
      if (barManager.SelectionInfo.PressedLink == null)
        ((iEGn)ServiceManager.CommandBars).PopupMenuVisible = false;
    }

    /// <summary>
    /// Uses the display name as the caption when it is non-empty, names the BarSubItem after the
    /// bar, and hooks Popup and BeforePopup.
    /// </summary>
    private void OnBarItemCreated(object sender, EventArgs e)
    {
      var ctrl = (UEfE)sender;
      if (!String.IsNullOrEmpty(barDisplayName))
        ctrl.Caption = barDisplayName;

      var menu = (BarSubItem)ctrl.BarItem;
      menu.Name = barName;

      ((BarCustomContainerItem)menu).Popup += OnMenuPopup;
      ((BarCustomContainerItem)menu).BeforePopup += OnMenuBeforePopup;
    }

    /// <summary>
    /// controlsCreated is set before CreateControls because it is this bar's Created, and
    /// CreateControlItem skips every control while Created is false.
    /// </summary>
    protected virtual void OnMenuBeforePopup(object sender, EventArgs args)
    {
      if (!controlsCreated)
      {
        controlsCreated = true;
        CreateControls();
      }

      ((iEGn)ServiceManager.CommandBars).PopupMenuVisible = true;

      UpdateControls();

      UpdateShortcuts();

      // A list command with FillItems is rebuilt on every opening. Buttons from the last opening,
      // recognised by their Group.Name item name, are disposed, and every link on the submenu is
      // cleared before the items are added.
      var listCmd = menuCommand as IListCommand;
      if (listCmd != null)
      {
        if (listCmd.FillItems)
        {
          var sender1 = (BarSubItem)sender;
          for (int j = sender1.ItemLinks.Count - 1; j >= 0; j--)
          {
            BarItem oldItem = sender1.ItemLinks[j].Item;
            if (oldItem is BarButtonItem && oldItem.Name == menuCommand.Group + "." + menuCommand.Name)
              oldItem.Dispose();
          }
          ((BarLinkContainerItem)sender1).ClearLinks();

          bool addSep = false;

          // A MenuItemSeparator adds no button but makes the next button begin a group, so A,
          // MenuItemSeparator, B gives A, then B after a group line. Repeated separators act as
          // one, a trailing one has no effect, and SelectedIndex counts separators too.
          for (int i = 0; i < listCmd.Items.Length; i++)
          {
            var item = listCmd.Items[i];
            if (item.Text.Equals("MenuItemSeparator"))
            {
              addSep = true;
              continue;
            }

            var btn = new BarButtonItem(barManager, item.Text);
            btn.Name = menuCommand.Group + "." + menuCommand.Name;
            btn.Id = BarManager.GetNewItemId();

            // item is declared inside the loop, so each handler passes its own item to
            // InvokeCommand.
            btn.ItemClick += (s, ea) =>            
              ((ICommandTarget)ServiceManager.Commands).InvokeCommand(menuCommand, item);

            if (i == listCmd.SelectedIndex)
            {
              btn.ButtonStyle = BarButtonStyle.Check;
              btn.Down = true;
            }

            if (addSep)
            {
              sender1.AddItem(btn).BeginGroup = true;
              addSep = false;
            }
            else
              sender1.AddItem(btn);
          }
        }
      }
    }

    /// <summary>
    /// Each link's open sub-control recomputes its layout before Popup subscribers run.
    /// </summary>
    protected virtual void OnMenuPopup(object sender, EventArgs args)
    {
      foreach (BarCustomContainerItemLink link in ((BarItem)sender).Links)
      {
        if (link.SubControl != null)
          link.SubControl.LayoutChanged();
      }

      RaisePopup();
    }
  }

  /// <summary>
  /// Submenu inside a context popup. Its items come once from the owner's FillControls, and status
  /// and invocation go through the owner, so they use the owner's stored context collection and
  /// target.
  /// </summary>
  internal sealed class ContextSubMenuCommandBar : MenuCommandBar
  {
    private readonly PopupCommandBar ownerPopup;

    public ContextSubMenuCommandBar(PopupCommandBar parentBar, BarManager manager, ICommandBar parentBarInfo, string name, string displayName, int position, ICommand command) :
        base(manager, parentBarInfo, name, displayName, position, command, Guid.Empty)
    {
      this.ownerPopup = parentBar;
    }

    public override CommandStatus UpdateCommand(ICommandBarControl control)
    {
      return ownerPopup.UpdateCommand(control);
    }

    public override CommandStatus InvokeCommand(ICommandBarControl control)
    {
      return ownerPopup.InvokeCommand(control);
    }

    /// <summary>
    /// Unlike the base, this neither raises PopupMenuVisible nor refreshes control states; later
    /// openings refresh only shortcuts.
    /// </summary>
    protected override void OnMenuBeforePopup(object sender, EventArgs args)
    {
      if (!controlsCreated)
      {
        controlsCreated = true;
        ownerPopup.FillControls(this, menuCommand);
      }

      UpdateShortcuts();
    }
  }

  /// <summary>
  /// Popup bar with two modes. Without a collection it links its fixed controls; with a context
  /// collection it fills itself from the command bar service and deletes the contents at close-up.
  /// </summary>
  internal class PopupCommandBar : CommandBarBase
  {
    private PopupMenu popupMenu;
    private ICollection contextCollection;
    private ICommandTarget commandTarget;

    private List<System.ComponentModel.IComponent> createdItems = new List<System.ComponentModel.IComponent>();

    public PopupCommandBar(BarManager manager, string name, Guid id)
      : base(manager, CommandBarType.Popup, name, name, id)
    {
    }

    /// <summary>
    /// Returns false until the PopupMenu exists. Assignments are ignored, so the base Delete's
    /// Visible = false does nothing here.
    /// </summary>
    public override bool Visible
    {
      get { return popupMenu == null ? false : popupMenu.Visible; }
      set { }
    }

    public override LinksInfo LinksPersistInfo { get { return popupMenu == null ? null : popupMenu.LinksPersistInfo; } }
    public override BarItemLinkCollection BarItemLinks { get { return popupMenu == null ? null : popupMenu.ItemLinks; } }

    /// <summary>
    /// Status and invocation use the context collection and target stored by ShowContextPopup.
    /// </summary>
    public override CommandStatus UpdateCommand(ICommandBarControl control)
    {
      return control.Command == null ? CommandStatus.Invisible : ((iEGn)ServiceManager.CommandBars).UpdateCommand(control.Command, contextCollection, commandTarget);
    }

    public override CommandStatus InvokeCommand(ICommandBarControl control)
    {
      if (control.Command == null)
        return CommandStatus.Invisible;
      else
      {
        popupMenu.Manager.SelectionInfo.UnLockNullPressedChanging();

        return ((iEGn)ServiceManager.CommandBars).InvokeCommand(control.Command, contextCollection, commandTarget);
      }
    }

    public override void ShowPopup(Point location, ICommandTarget target)
    {
      ShowContextPopup(location, null, target);
    }

    /// <summary>
    /// Creates the PopupMenu on first use and stores the target and collection for the handlers. If
    /// ShowPopup throws, both are cleared before rethrowing, so no stale context remains.
    /// </summary>
    internal void ShowContextPopup(Point location, ICollection collection, ICommandTarget target)
    {
      if (popupMenu == null)
        CreateNativeItem();

      commandTarget = target;
      contextCollection = collection;

      try
      {
        popupMenu.ShowPopup(location);
      }
      catch
      {
        commandTarget = null;
        contextCollection = null;
        throw;
      }
    }

    /// <summary>
    /// Menu entries become ContextSubMenuCommandBar instances, whose constructor adds their menu
    /// control to bar. Other entries are added directly, and all are linked at the end.
    /// </summary>
    internal void FillControls(GEjm bar, ICommand command)
    {
      foreach (CommandInfo cmd in ((iEGn)ServiceManager.CommandBars).mEGg(command, contextCollection, commandTarget))
      {
        if (cmd.ControlType == CommandBarControlType.Menu)
          new ContextSubMenuCommandBar(this, barManager, bar, null, null, cmd.Position, cmd.Command);
        else
          bar.AddControl(cmd.Command, cmd.ControlType, cmd.Position);
      }

      bar.CreateControls();
    }

    protected override void CreateNativeItem()
    {
      popupMenu = new PopupMenu();
      popupMenu.Manager = barManager;
      popupMenu.BeforePopup += OnPopupMenuBeforePopup;
      popupMenu.CloseUp += OnPopupMenuCloseUp;

      nativeItem = popupMenu;
    }

    protected override dE6h CreateBarControl(ICommand command, CommandBarControlType controlType, int position)
    {
      dE6h res = null;

      switch (controlType)
      {
      case CommandBarControlType.Button: res = new mE6A(this, controlType, command, position); break;
      case CommandBarControlType.Menu: res = new xEfI(this, CommandBarControlType.Menu, command, position); break;
      default: throw new ArgumentException("Only type 'CommandBarControlType.Button' is supported.");
      }

      return res;
    }

    /// <summary>
    /// The BarItem is recorded only when this call created the control, so Delete disposes each
    /// item once.
    /// </summary>
    protected override void CreateControlItem(dE6h ctrl)
    {
      bool wasCreated = ctrl.IsCreated;

      base.CreateControlItem(ctrl);

      if (!Created || wasCreated)
        return;

      createdItems.Add(ctrl.BarItem);
    }

    /// <summary>
    /// Any failure runs the close-up cleanup, which deletes a context popup's partial contents, and
    /// then rethrows.
    /// </summary>
    private void OnPopupMenuBeforePopup(object sender, System.ComponentModel.CancelEventArgs e)
    {
      try
      {
        if (contextCollection != null)
          FillControls(this, null);
        else
        {
          CreateControls();
          UpdateControls();
        }

        UpdateShortcuts();

        RaisePopup();
      }
      catch
      {
        OnPopupMenuCloseUp(this, null);
        throw;
      }
    }

    /// <summary>
    /// The target is always forgotten. A context popup also forgets its collection and deletes its
    /// contents, so the next showing starts empty.
    /// </summary>
    private void OnPopupMenuCloseUp(object sender, EventArgs args)
    {
      commandTarget = null;

      if (contextCollection != null) // delete the temporary context menu
      {
        contextCollection = null;
        Delete();
      }
    }

    /// <summary>
    /// The base Delete unlinks and forgets the controls first. The recorded BarItems are then
    /// disposed and the list emptied, so a later Delete does not dispose them again.
    /// </summary>
    public override void Delete()
    {
      base.Delete();
      createdItems.ForEach(c => c.Dispose());
      createdItems.Clear();
    }
  }
}
