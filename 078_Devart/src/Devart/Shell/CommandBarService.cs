/*
 * Collects command bar and control registrations, turns them into a bar tree, writes that tree to
 * a cache stream, and later reads it back so a subclass can build the real bars and controls.
 * AddCommandBar and the AddBar* methods fill the registration lists. SaveToCache calls
 * ProcessRegisteredInfo to prune entries and nest them, writes the result, then drops all
 * registration state, so every registration must come before that single save. LoadFromCache calls
 * Initialize once, then replays the stream through the abstract factories and attaches popups once
 * all bars exist. The second part drives a DevExpress BarManager: tooltips that show shortcuts, a
 * keyboard hook while a popup menu is open, and command routing through a primary target and
 * per-type popup providers.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Collections;
using System.Globalization;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Reflection;
using System.Collections.Generic;

using EnvDTE;
using Microsoft.VisualStudio.Shell.Interop;

using DevExpress.XtraBars;
using DevExpress.XtraEditors.Container;
using DevExpress.Utils;

using Devart.Common;
using Devart.Shell;
using Devart.Shell.Utils;

namespace Devart.Shell
{
  #region CommandBarService

  internal abstract partial class CommandBarService : CollectionBase, ICacheable, ICommandBarService, IPopupService
  {
    /// <summary>
    /// Signature used to post a key event from the hook callback to DoKBEvent through BeginInvoke;
    /// down is true for a key press and false for a release.
    /// </summary>
    protected delegate void KBEventHandler(System.Windows.Forms.Keys key, bool down);

    /// <summary>
    /// CommandBarInfo entries from AddCommandBar. After ProcessRegisteredInfo only top-level bars
    /// remain here, because nested bars are moved into their parents' items. SaveToCache sets this
    /// to null.
    /// </summary>
    ArrayList registeredBars = new ArrayList();
    /// <summary>
    /// CommandControlInfo entries from the AddBar* methods; ProcessRegisteredInfo adds each valid
    /// one to its owning bar's items.
    /// </summary>
    ArrayList registeredControls = new ArrayList();
    /// <summary>
    /// Maps a bar name to its CommandBarInfo. It rejects duplicate names in AddCommandBar and
    /// resolves owner, parent and attached bars by name.
    /// </summary>
    Hashtable commandBarTable = new Hashtable();
    /// <summary>
    /// Names of registered bars. SaveToCache does not clear this list, so ExistsInCommandBarTable
    /// still answers after the cache has been written.
    /// </summary>
    List<string> registeredCommandBars = new List<string>();
    /// <summary>
    /// Ensures LoadFromCache calls Initialize only the first time.
    /// </summary>
    bool initialized;
    internal bool ExistsInCommandBarTable(string name)
    {
      return registeredCommandBars.Contains(name);
    }
    /// <summary>
    /// Validates registrations and builds the tree. Controls are processed first, so each valid
    /// control is already in its bar's items when bars are nested under their parents. Every
    /// rejected entry is removed from its list.
    /// </summary>
    private void ProcessRegisteredInfo()
    {
      // commands
      for (int i = 0; i < registeredControls.Count; i++)
      {
        // Each later check runs only if no earlier check rejected the entry.
        bool delete = false;
        CommandControlInfo ctrlInfo = (CommandControlInfo)registeredControls[i];
        if (!delete)
        {
          // A control whose command cannot be found by name and group is dropped.
          if (ServiceManager.Commands.FindCommand(ctrlInfo.CommandName, ctrlInfo.CommandGroup) == null)
            delete = true;
        }
        // Only Popup or ButtonPopup controls may carry an attached bar, and that bar must be a
        // registered ShortcutMenu or ContextMenu. For example, a Button with AttachedCommandBar
        // set is dropped even when the named bar exists.
        if (!delete && !String.IsNullOrEmpty(ctrlInfo.AttachedCommandBar))
        {
          CommandBarInfo attachBarInfo = commandBarTable[ctrlInfo.AttachedCommandBar] as CommandBarInfo;
          if ((ctrlInfo.Type != CommandBarControlType.Popup && ctrlInfo.Type != CommandBarControlType.ButtonPopup) ||
              (attachBarInfo == null || (attachBarInfo.Type != CommandBarType.ShortcutMenu && attachBarInfo.Type != CommandBarType.ContextMenu)))
          {
            delete = true;
          }
        }
        if (!delete)
        {
          // The owning bar must be registered, and popup-style controls may sit only on a Menu
          // bar. A control that passes is added to the bar's items and also stays in
          // registeredControls.
          CommandBarInfo ctrlBarInfo = commandBarTable[ctrlInfo.CommandBarName] as CommandBarInfo;
          if (ctrlBarInfo == null || 
            ((ctrlInfo.Type == CommandBarControlType.Popup || ctrlInfo.Type == CommandBarControlType.ButtonPopup) &&
              ctrlBarInfo.Type != CommandBarType.Menu))
          {
            delete = true;
          }
          else
            ctrlBarInfo.AddItem(ctrlInfo);
        }
        // Decrementing i after RemoveAt keeps the loop from skipping the element that shifts into
        // slot i.
        if (delete)
          registeredControls.RemoveAt(i--);
      }

      // command bars
      for (int i = 0; i < registeredBars.Count; i++)
      {
        bool delete = false;
        CommandBarInfo barInfo = (CommandBarInfo)registeredBars[i];
        if (!delete)
        {
          // Only bars that name a command or group are checked. A bar with neither skips this
          // check.
          if (!String.IsNullOrEmpty(barInfo.CommandName) || !String.IsNullOrEmpty(barInfo.CommandGroup))
          {
            if (ServiceManager.Commands.FindCommand(barInfo.CommandName, barInfo.CommandGroup) == null)
              delete = true;
          }
        }
        if (!delete)
        {
          // A null ParentName skips the lookup, because the Hashtable indexer throws on a null
          // key.
          CommandBarInfo parentInfo = barInfo.ParentName == null ? null : commandBarTable[barInfo.ParentName] as CommandBarInfo;
          // Shortcut and context menus must be top-level, so one with a parent name is dropped.
          if (barInfo.Type == CommandBarType.ShortcutMenu || barInfo.Type == CommandBarType.ContextMenu)
          {
            if (!String.IsNullOrEmpty(barInfo.ParentName))
            {
              delete = true;
            }
          }
          // A Popup bar under a Menu parent is dropped. Any other bar whose parent resolves is
          // moved into the parent's items and removed from the top-level list, so it is saved
          // nested. A bar whose parent name does not resolve stays top-level.
          if (barInfo.Type == CommandBarType.Popup && parentInfo != null && parentInfo.Type == CommandBarType.Menu)
            delete = true;
          else if (!delete && parentInfo != null)
          {
            parentInfo.AddItem(barInfo);
            delete = true;
          }
        }
        if (delete)
          registeredBars.RemoveAt(i--);
      }
    }

    /// <summary>
    /// Writes one bar record: type byte, flags byte, name, display name, then command name and
    /// group (flag 0x01), parent name, position (0x02), Guid (0x08), and finally the item count and
    /// items. Flag 0x04 stores DefaultVisible and carries no data. LoadCommandBar reads fields in
    /// exactly this order, so the two methods must change together.
    /// </summary>
    private void SaveCommandBar(Stream stream, CommandBarInfo info)
    {
      byte flags = 0;
      // Flags by type: ContextMenu can set only 0x01, ShortcutMenu only 0x08, Popup 0x01, 0x02 and
      // 0x04, and Menu 0x02 and 0x04. Other types write 0. For example, a Popup with a command
      // that is visible by default writes 0x07.
      switch (info.Type)
      {
        case CommandBarType.ContextMenu:
          if (!String.IsNullOrEmpty(info.CommandName))
            flags |= 0x01;
          break;
        case CommandBarType.ShortcutMenu:
          if (info.Id != Guid.Empty)
            flags |= 0x08;
          break;
        case CommandBarType.Popup:
          flags |= 0x02;
          if (!String.IsNullOrEmpty(info.CommandName))
            flags |= 0x01;
          if (info.DefaultVisible)
            flags |= 0x04;
          break;
        case CommandBarType.Menu:
          flags |= 0x02;
          if (info.DefaultVisible)
            flags |= 0x04;
          break;
      };

      StreamHelper.WriteByte(stream, (byte)info.Type);
      StreamHelper.WriteByte(stream, flags);
      StreamHelper.WriteString(stream, info.Name);
      StreamHelper.WriteString(stream, info.DisplayName);

      if ((flags & 0x01) != 0)
      {
        StreamHelper.WriteString(stream, info.CommandName);
        StreamHelper.WriteString(stream, info.CommandGroup);
      }

      StreamHelper.WriteString(stream, info.ParentName);

      if ((flags & 0x02) != 0)
        StreamHelper.WriteInt(stream, info.Position);

      if ((flags & 0x08) != 0)
        StreamHelper.WriteGuid(stream, info.Id);

      // Each item is preceded by a bool that tells the reader whether a nested bar record (true)
      // or a control record (false) follows. The count is read back with ReadShort.
      StreamHelper.WriteShort(stream, info.Items.Count);
      foreach (object item in info.Items)
      {
        if (item is CommandBarInfo)
        {
          StreamHelper.WriteBool(stream, true);
          SaveCommandBar(stream, (CommandBarInfo)item);
        }
        else
        {
          StreamHelper.WriteBool(stream, false);
          SaveCommandControl(stream, (CommandControlInfo)item);
        }
      }
    }

    /// <summary>
    /// Writes one control record: type, flags, command name, group and position, then the attached
    /// bar name (0x01) and a width short (0x02). Flag 0x04 stores ShowCaption. Popup and
    /// ButtonPopup can set only 0x01 and Button only 0x04. Every other type always stores its
    /// width.
    /// </summary>
    private void SaveCommandControl(Stream stream, CommandControlInfo info)
    {
      byte flags = 0;
      switch (info.Type)
      {
        case CommandBarControlType.Popup:
        case CommandBarControlType.ButtonPopup:
          if (!String.IsNullOrEmpty(info.AttachedCommandBar))
            flags |= 0x01;
          break;
        case CommandBarControlType.Button:
          if (info.ShowCaption)
            flags |= 0x04;
          break;
        default:
          flags |= 0x02;
          if (info.ShowCaption)
            flags |= 0x04;
          break;
      }

      StreamHelper.WriteByte(stream, (byte)info.Type);
      StreamHelper.WriteByte(stream, flags);
      StreamHelper.WriteString(stream, info.CommandName);
      StreamHelper.WriteString(stream, info.CommandGroup);
      StreamHelper.WriteInt(stream, info.Position);

      if ((flags & 0x01) != 0)
        StreamHelper.WriteString(stream, info.AttachedCommandBar);
      if ((flags & 0x02) != 0)
        StreamHelper.WriteShort(stream, info.Width);
    }

    /// <summary>
    /// Holds pairs of attached bar name and created control while a LoadFromCache call runs; it is
    /// null at all other times.
    /// </summary>
    [NonSerialized]
    ArrayList commandBarsToAttach;

    /// <summary>
    /// Reads a record written by SaveCommandBar. Optional fields that are absent keep their
    /// defaults: null command, position -1, Guid.Empty and not visible. The bar is created before
    /// its items are read, so nested records receive it as their parent.
    /// </summary>
    private void LoadCommandBar(Stream stream, ICommandBar parentBar)
    {
      CommandBarType type;
      string name;
      string displayName;
      string commandName = null;
      string commandGroup = null;
      string parentName;
      int position = -1;
      bool defaultVisible = false;
      Guid id = Guid.Empty;
      byte flags;
      
      type = (CommandBarType)StreamHelper.ReadByte(stream);
      flags = StreamHelper.ReadByte(stream);
      name = StreamHelper.ReadString(stream);
      displayName = StreamHelper.ReadString(stream);

      if ((flags & 0x01) != 0)
      {
        commandName = StreamHelper.ReadString(stream);
        commandGroup = StreamHelper.ReadString(stream);
      }

      parentName = StreamHelper.ReadString(stream);

      if ((flags & 0x02) != 0)
        position = StreamHelper.ReadInt(stream);

      if ((flags & 0x04) != 0)
        defaultVisible = true;

      if ((flags & 0x08) != 0)
        id = StreamHelper.ReadGuid(stream);

      // Runs even when no command name or group was stored; whatever FindCommand returns is passed
      // to the factory.
      ICommand command = ServiceManager.Commands.FindCommand(commandName, commandGroup);
      ICommandBar bar = CreateCommandBar(type, name, displayName, command, parentName, position, id, parentBar, defaultVisible);

      int count = StreamHelper.ReadShort(stream);
      for (int i = 0; i < count; i++)
      {
        if (StreamHelper.ReadBool(stream))
          LoadCommandBar(stream, bar);
        else
          LoadCommandControl(stream, bar);
      }
    }

    /// <summary>
    /// Reads a record written by SaveCommandControl. Every field is read before the parentBar
    /// check, so the stream stays aligned for the next record. A missing width reads as 0.
    /// </summary>
    private void LoadCommandControl(Stream stream, ICommandBar parentBar)
    {
      CommandBarControlType type;
      string commandName;
      string commandGroup;
      int position;
      string attachedCommandBar = null;
      int width = 0;
      bool showCaption = false;
      byte flags;

      type = (CommandBarControlType)StreamHelper.ReadByte(stream);
      flags = StreamHelper.ReadByte(stream);
      commandName = StreamHelper.ReadString(stream);
      commandGroup = StreamHelper.ReadString(stream);
      position = StreamHelper.ReadInt(stream);

      if ((flags & 0x01) != 0)
        attachedCommandBar = StreamHelper.ReadString(stream);
      if ((flags & 0x02) != 0)
        width = StreamHelper.ReadShort(stream);
      if ((flags & 0x04) != 0)
        showCaption = true;

      if (parentBar != null)
      {
        ICommand command = ServiceManager.Commands.FindCommand(commandName, commandGroup);
        ICommandBarControl control = CreateCommandControl(type, command, parentBar.Name, position, width, showCaption, parentBar);
        // Attaching waits until the load ends, because the target bar may appear later in the
        // stream. LoadFromCache resolves the queued pairs after all bars are built.
        if (control != null && !String.IsNullOrEmpty(attachedCommandBar))
          commandBarsToAttach.Add(new DictionaryEntry(attachedCommandBar, control));
      }
    }    

    /// <summary>
    /// Implemented by the subclass. parentBar is null for top-level records, and the returned bar
    /// is passed as parent to the records nested under it.
    /// </summary>
    protected abstract ICommandBar CreateCommandBar(
      CommandBarType type, string name, string displayName, ICommand command, string parentName, int position, Guid id,
      ICommandBar parentBar, bool defaultVisible);

    /// <summary>
    /// May return null, in which case no attachment is queued for the control.
    /// </summary>
    protected abstract ICommandBarControl CreateCommandControl(
      CommandBarControlType type, ICommand command, string commandBarName, int position, int width, bool showCaption,
      ICommandBar parentBar);

    /// <summary>
    /// Called only at the end of LoadFromCache, with a bar found by name in this collection.
    /// </summary>
    protected abstract void AttachCommandBarToControl(ICommandBar commandBar, ICommandBarControl commandControl);

    #region ICommandBarService members

    /// <summary>
    /// The first registration of a name wins, and later ones are ignored without error. A null name
    /// throws in the Hashtable indexer.
    /// </summary>
    public void AddCommandBar(CommandBarType type, string name, string displayName, string parentName, int position,
      bool defaultVisible, string commandName, string commandGroup, Guid id)
    {
      if (commandBarTable[name] != null)
        return;
      CommandBarInfo info = new CommandBarInfo(type, name, displayName, commandName, commandGroup, parentName, position, defaultVisible, id);
      registeredBars.Add(info);
      commandBarTable[name] = info;
      registeredCommandBars.Add(name);
    }

    /// <summary>
    /// Adds no duplicate check. The width is fixed at 100 and the last flag is false.
    /// </summary>
    public void AddBarControl(
      CommandBarControlType type, string commandName, string commandGroup, string commandBarName,
      int position, string attachedCommandBar)
    {
      CommandControlInfo info = new CommandControlInfo(type, commandName, commandGroup, commandBarName, position,
        attachedCommandBar, 100, false);
      registeredControls.Add(info);
    }

    /// <summary>
    /// The last argument is true only when flags equals BeginGroup exactly, so a combined flags
    /// value gives false.
    /// </summary>
    public void AddBarControl(
      CommandBarControlType type, string commandName, string commandGroup, string commandBarName,
      int position, CommandBarItemFlags flags)
    {
      CommandControlInfo info = new CommandControlInfo(type, commandName, commandGroup, commandBarName,
        position, null, 100, flags == CommandBarItemFlags.BeginGroup);
      registeredControls.Add(info);
    }

    /// <summary>
    /// The caller's width is cached only for control types other than Popup, ButtonPopup and
    /// Button.
    /// </summary>
    public void AddBarComboBox(CommandBarControlType type, string commandName, string commandGroup, string commandBarName,
      int position, int width, bool showCaption)
    {
      CommandControlInfo info = new CommandControlInfo(type, commandName, commandGroup, commandBarName,
        position, null, width, showCaption);
      registeredControls.Add(info);
    }

    #endregion ICommandBarService members

    #region ICacheable Members

    /// <summary>
    /// Does nothing here; subclasses can override it.
    /// </summary>
    public virtual void DiscardLoadedData()
    {
    }

    /// <summary>
    /// Reads the top-level count as an int, matching SaveToCache, and loads each bar with no
    /// parent.
    /// </summary>
    public virtual void LoadFromCache(Stream stream)
    {
      if (!initialized)
      {
        initialized = true;
        Initialize();
      }

      commandBarsToAttach = new ArrayList();

      int count = StreamHelper.ReadInt(stream);
      for (int i = 0; i < count; i++)
        LoadCommandBar(stream, null);

      // Each queued name is looked up in this collection; a name that matches no bar leaves its
      // control without an attachment.
      foreach (DictionaryEntry entry in commandBarsToAttach)
      {
        ICommandBar commandBar = this[(string)entry.Key];
        if (commandBar != null)
          AttachCommandBarToControl(commandBar, (ICommandBarControl)entry.Value);
      }
      commandBarsToAttach.Clear();
      // Resetting to null limits LoadCommandControl to queueing only during a load.
      commandBarsToAttach = null;
    }

    /// <summary>
    /// Prunes and nests registrations, then writes the top-level bars with their subtrees. The
    /// registration lists and table are then set to null, so any later Add* call or a second
    /// SaveToCache would dereference null.
    /// </summary>
    public virtual void SaveToCache(Stream stream)
    {
      ProcessRegisteredInfo();

      StreamHelper.WriteInt(stream, registeredBars.Count);
      foreach (CommandBarInfo barInfo in registeredBars)
        SaveCommandBar(stream, barInfo);

      registeredBars.Clear();
      registeredBars = null;
      registeredControls.Clear();
      registeredControls = null;
      commandBarTable.Clear();
      commandBarTable = null;
    }

    #endregion ICacheable Members
  }

  #endregion

  #region CommandBarService

  internal abstract partial class CommandBarService : CollectionBase, ICacheable, ICommandBarService, IPopupService
  {
    #region Variables

    /// <summary>
    /// Module handle from LoadLibraryW on this assembly's file, passed to SetWindowsHookEx. It
    /// stays zero until Initialize finds a BarManager.
    /// </summary>
    protected IntPtr pThisModule = IntPtr.Zero;

    #endregion Variables

    #region Properties

    #endregion Properties

    #region Methods

    #region Constructor

    public CommandBarService()
    {
    }

    #endregion Constructor

    #region service management

    /// <summary>
    /// Does nothing unless a "BarManager" global exists. In that case it switches tooltips to the
    /// standard kind with a BeforeShow handler, prepares the hook delegate and module handle, and
    /// subscribes OnShowPopupMenu to the MenuShow event on the PopupMenu type.
    /// </summary>
    protected virtual void Initialize()
    {
      if (ServiceManager.Globals.GetVariableExists("BarManager"))
      {
        barManager = (BarManager)ServiceManager.Globals["BarManager"];

        ToolTipController toolTipController = ((ComponentEditorContainer)barManager).GetToolTipController();
        toolTipController.ToolTipType = ToolTipType.Standard;
        toolTipController.BeforeShow += new ToolTipControllerBeforeShowEventHandler(ToolTipController_BeforeShow);

        // The delegate is kept in a field so it stays reachable for as long as native code may
        // call it.
        keyboardHook = new UnsafeNativeMethods.Hook(KeyboardHook);

  			string pathThis = Assembly.GetExecutingAssembly().Location;
        // The path is copied into unmanaged UTF-16 memory for LoadLibraryW and freed right after
        // the call.
        IntPtr pPathThis = Marshal.StringToHGlobalUni(pathThis);
        pThisModule = UnsafeNativeMethods.LoadLibraryW(pPathThis);
        Marshal.FreeHGlobal(pPathThis);

        onPopupClosed = new EventHandler(popupMenu_CloseUp);
        PopupMenu.MenuShow += new System.EventHandler(OnShowPopupMenu);
      }
    }
    #endregion service management

    #region collection
    public ICommandBar this[int index] { get { return (ICommandBar)InnerList[index]; } }
    /// <summary>
    /// Does a linear search and returns the first bar whose Name equals the argument, or null if
    /// none does.
    /// </summary>
    public ICommandBar this[string name]
    {
      get
      {
        foreach (ICommandBar item in InnerList)
          if (item.Name == name)
            return item;
        return null;
      }
    }
    #endregion collection

    #region popup tracking
    protected BarManager barManager;
    protected UnsafeNativeMethods.Hook keyboardHook;
    protected EventHandler onPopupClosed;
    protected PopupMenu curPopupMenu;
    protected bool ignoreMouseKeyUp = false;

    /// <summary>
    /// Set true around provider calls in InvokeCommand and GetCommands and reset in finally blocks;
    /// exposed through PopupMenuVisible.
    /// </summary>
    private bool popupMenuVisible = false;
    public bool PopupMenuVisible
    {
      get { return popupMenuVisible; }
      internal set { popupMenuVisible = value; }
    }

    /// <summary>
    /// Only bars of type PopupMenuBar are shown; any other bar, or an unknown name, does nothing.
    /// </summary>
    public void ShowPopup(string popupMenuBarName, Point position, ICommandTarget primaryCommandTarget)
    {
      PopupMenuBar bar = this[popupMenuBarName] as PopupMenuBar;
      if (bar != null)
        bar.ShowPopup(position, primaryCommandTarget);
    }

    /// <summary>
    /// Does nothing until the command service is loaded. It collects the controls with commands
    /// from visible Menu bars, updates their commands, and only then refreshes every collected
    /// control.
    /// </summary>
    public virtual void UpdateControls()
    {
      if (!ServiceManager.IsServiceLoaded<ICommandService>())
        return;

      List<IInternalBarControl> controlList = new List<IInternalBarControl>();
      List<ICommand> commandList = new List<ICommand>();
      for (int i = InnerList.Count - 1; i >= 0; i--)
      {
        IInternalCommandBar bar = (IInternalCommandBar)InnerList[i];
        if (bar.Visible && bar.Type == CommandBarType.Menu)
          foreach (IInternalBarControl ctrl in EnumerateControls(bar))
          {
            if (ctrl.Command != null)
            {
              ctrl.PrepareForUpdate();
              controlList.Add(ctrl);
              commandList.Add(ctrl.Command);
            }
          }
      }

      // Sorting by group and then name lets the target chain be fetched once per group. For
      // example, (A,x),(B,y),(A,z) sorts to (A,x),(A,z),(B,y), which needs two chain lookups
      // instead of three. CompareOrdinal orders null before non-null.
      commandList.Sort(delegate(ICommand x, ICommand y)
      {
        int grpCmp = String.CompareOrdinal(x.Group, y.Group);
        if (grpCmp != 0)
          return grpCmp;
        return String.CompareOrdinal(x.Name, y.Name);
      });

      string group = null;
      IList<CommandService.CommandTargetListEntry> sharedTargets = null;
      List<CommandService.CommandTargetListEntry> targets = null;
      CommandService controller = (CommandService)ServiceManager.Commands;
      foreach (ICommand cmd in commandList)
      {
        if (group != cmd.Group)
        {
          group = cmd.Group;
          sharedTargets = controller.GetCommandTargetChain(cmd.Group, false);
          // One copy of the chain is made per group and shared by every command in that group.
          targets = new List<CommandService.CommandTargetListEntry>(sharedTargets);
        }
        controller.UpdateCommand(cmd, null, targets, false);
      }

      foreach (IInternalBarControl ctrl in controlList)
        ctrl.UpdateState(false);

      controlList.Clear();
      commandList.Clear();
    }

    public virtual void Unload()
    {
    }

    #region level one control enumerator
    /// <summary>
    /// Enumerates level one bar controls of command bar
    /// </summary>
    protected IEnumerable EnumerateCommandBarControls(IInternalCommandBar commandBar)
    {
      foreach (IInternalBarControl control in commandBar.Controls)
        yield return control;
    }
    #endregion level one control enumerator

    #region control enumerator
    /// <summary>
    /// Enumerates level one command bar controls
    /// </summary>
    protected virtual IEnumerable EnumerateControls(IInternalCommandBar commandBar)
    {
      // UpdateControls walks controls through this virtual method, so an override changes which
      // controls get refreshed.
      return EnumerateCommandBarControls(commandBar);
    }
    #endregion

    /// <summary>
    /// Returns the first entry found for the command, searching the tables in the order
    /// GetActiveShortcutTables returns them. A null command returns null.
    /// </summary>
    internal static IShortcutTableEntry GetCommandShortcut(ICommand command)
    {
      if (command == null)
        return null;

      IList tables = GetActiveShortcutTables();
      for (int i = 0; i < tables.Count; i++)
      {
        IShortcutTableEntry entry = ((IShortcutTable)tables[i]).FindEntry(command);
        if (entry != null)
          return entry;
      }
      return null;
    }

    /// <summary>
    /// Returns an empty list when there is no shortcut manager or active scheme. Otherwise it
    /// returns the active context's table, then Global unless the context is itself Global. For
    /// example, context "Editor" gives [Editor, Global], while context "Global" gives [Global] only
    /// once.
    /// </summary>
    internal static IList GetActiveShortcutTables()
    {
      ArrayList tables = new ArrayList(2);

      IShortcutManager keyMap = ServiceManager.Shortcuts;
      if (keyMap == null)
        return tables;
      IShortcutScheme scheme = keyMap.ActiveScheme;
      if (scheme == null)
        return tables;

      IShortcutContext ctx = keyMap.ActiveContext;
      if (ctx != null)
      {
        IShortcutTable table = scheme.ShortcutTables[ctx.Name];
        if (table != null)
          tables.Add(table);
      }

      if (ctx == null || ctx.Name != "Global")
      {
        IShortcutTable gtable = scheme.ShortcutTables["Global"];
        if (gtable != null)
          tables.Add(gtable);
      }
      return tables;
    }

    /// <summary>
    /// True while the BarManager has an active bar control.
    /// </summary>
    internal bool IsBarControlActive()
    {
      return (barManager.SelectionInfo.ActiveBarControl != null);
    }

    /// <summary>
    /// Refreshes the command before the tooltip appears, so the text is current. The tooltip is
    /// hidden when the command has none, and otherwise the first shortcut found is appended in
    /// parentheses, as in "Save" plus " (" + shortcut + ")". Links whose item tag is not a command
    /// control leave e unchanged.
    /// </summary>
    private void ToolTipController_BeforeShow(object sender, ToolTipControllerShowEventArgs e)
    {
      BarItemLink link = barManager.SelectionInfo.ToolTipLink;
      if (link == null)
        return;
      ICommandBarControl ctrl = link.Item.Tag as ICommandBarControl;
      if (ctrl != null && ctrl.Command != null)
      {
        ((IInternalBarControl)ctrl).PrepareForUpdate();
        ((ICommandTarget)ServiceManager.Commands).UpdateCommand(ctrl.Command, null);

        e.Show = ctrl.Command.ToolTip != null;
        if (e.Show)
        {
          IShortcutTableEntry entry = GetCommandShortcut(ctrl.Command);
          string keyString = entry == null ? string.Empty :
            string.Format(CultureInfo.CurrentCulture, " ({0})", new BarShortcut((System.Windows.Forms.Keys)entry.FirstKey, (Keys)entry.SecondKey).ToString());

          e.ToolTip = ctrl.Command.ToolTip + keyString;
        }
      }
    }
    #endregion

    #region Popup hooks
    /// <summary>
    /// Hook handle; it is non-zero only between SetupHooks and HidePopup.
    /// </summary>
    protected IntPtr pKeyboardHook = IntPtr.Zero;

    /// <summary>
    /// The high bit of GetAsyncKeyState is set while the key is held down.
    /// </summary>
    protected bool IsKeyPressed(int vkCode)
    {
      int state = UnsafeNativeMethods.GetAsyncKeyState(vkCode);
      return ((state & 0x8000) != 0);
    }

    private void popupMenu_CloseUp(object sender, EventArgs e)
    {
      HidePopup();
    }

    protected virtual void SetupHooks()
    {
      // Skipped only in Blend when the dialog owner is the main window. Thread id 0 asks for a
      // hook on all threads of the desktop.
      if (ServiceManager.Shell.IdeType != IdeType.Blend || ServiceManager.Windows.DialogOwner.Handle != ServiceManager.MainWindow.Handle)
        pKeyboardHook = UnsafeNativeMethods.SetWindowsHookEx(13, keyboardHook, (int)this.pThisModule, 0);
    }

    /// <summary>
    /// Detaches CloseUp before hiding the menu, because hiding raises CloseUp, which would call
    /// this method again. Both steps are guarded, so repeated calls are harmless.
    /// </summary>
    protected internal virtual void HidePopup()
    {
      if (curPopupMenu != null)
      {
        curPopupMenu.CloseUp -= onPopupClosed;
        if (curPopupMenu.Visible)
          curPopupMenu.HidePopup();
        curPopupMenu = null;
      }

      if (pKeyboardHook != IntPtr.Zero)
      {
        UnsafeNativeMethods.UnhookWindowsHookEx(pKeyboardHook);
        pKeyboardHook = IntPtr.Zero;
      }
    }

    /// <summary>
    /// Acts only on HC_ACTION while a popup is tracked, and tears everything down if that popup is
    /// no longer visible. Keys that do not hide the menu are posted to DoKBEvent. Every key-down
    /// except Win and F1 returns -1, which stops it from reaching the rest of the chain. Key-ups
    /// and Win or F1 go on to CallNextHookEx.
    /// </summary>
    private int KeyboardHook(int nCode, IntPtr wParam, IntPtr lParam)
    {
      if (nCode == UnsafeNativeMethods.HC_ACTION && curPopupMenu != null)
      {
        if (curPopupMenu.Visible)
        {
          // Reads the virtual-key code at offset 0 and the flags at offset 8 of the native
          // structure that lParam points to.
          int vkCode = Marshal.ReadInt32(lParam, 0);
          uint flags = (uint)Marshal.ReadInt32(lParam, 8);

          bool hideMenu = false;
          bool swallow = false;
          Keys key = (Keys)vkCode;
          bool down = (flags & 0x80) == 0;

          // For example, Escape hides the menu, is not posted, and its key-down returns -1. A Down
          // arrow keeps the menu open, is posted, and also returns -1, so the menu gets the key
          // only through DoKBEvent.
          switch (key)
          {
            case Keys.Return:
              hideMenu = swallow = false;
              break;
            case Keys.LWin:
            case Keys.RWin:
            case Keys.F1:
              hideMenu = swallow = true;
              break;
            case Keys.Escape:
            case Keys.Menu:
            case Keys.LMenu:
            case Keys.RMenu:
            case Keys.F10:
              hideMenu = true;
              swallow = false;
              break;
          }

          if (!hideMenu)
          {
            ServiceManager.SyncInvoke.BeginInvoke(new KBEventHandler(DoKBEvent), new object[] { key, down });
          }

          if (hideMenu)
            HidePopup();

          if (!swallow)
          {
            if (down)
              return -1;

          }
        }
        else
          HidePopup();
      }
      return UnsafeNativeMethods.CallNextHookEx(pKeyboardHook, nCode, wParam, lParam);
    }

    /// <summary>
    /// Runs later on the UI thread, so it checks again that the popup is still tracked and visible
    /// before sending the key to the active bar control.
    /// </summary>
    private void DoKBEvent(Keys key, bool down)
    {
      if (curPopupMenu != null && curPopupMenu.Visible)
      {
        KeyEventArgs e = new KeyEventArgs(key);
        if (down)
          curPopupMenu.Manager.SelectionInfo.ActiveBarControl.ProcessKeyDown(e);
        else
          curPopupMenu.Manager.SelectionInfo.ActiveBarControl.ProcessKeyUp(e);
      }
    }

    /// <summary>
    /// Records in ignoreMouseKeyUp when a mouse button was held as the menu opened, tracks the
    /// menu, hooks its CloseUp and installs the keyboard hook.
    /// </summary>
    protected virtual void OnShowPopupMenu(object sender, EventArgs e)
    {
      if (sender is PopupMenu)
      {
        if (IsKeyPressed(UnsafeNativeMethods.VK_RBUTTON) || IsKeyPressed(UnsafeNativeMethods.VK_LBUTTON))
          ignoreMouseKeyUp = true;
        curPopupMenu = (PopupMenu)sender;
        curPopupMenu.CloseUp += onPopupClosed;
        SetupHooks();
      }
    }
    #endregion popup hooks

    #region popup support

    /// <summary>
    /// Maps an exact runtime Type to its provider. Lookups use item.GetType(), so a provider
    /// registered for a base type or interface is not found for derived objects.
    /// </summary>
    private Hashtable providers = new Hashtable();
    /// <summary>
    /// Filled on the first empty result in GetCommands and reused afterwards. If the "NoCommands"
    /// command is missing, the lookup repeats on each call.
    /// </summary>
    private CommandInfo noCommandsInfo;

    public IPopupProvider GetPopupProvider(Type objectType)
    {
      return providers[objectType] as IPopupProvider;
    }

    /// <summary>
    /// Registering a second provider for the same type throws MessageException.
    /// </summary>
    public void RegisterPopupProvider(Type objectType, IPopupProvider provider)
    {
      if (providers.ContainsKey(objectType))
        throw new MessageException(String.Format(ServiceManager.CultureInfo, "Popup provider for \"{0}\" already registered.", objectType));
      providers[objectType] = provider;
    }

    /// <summary>
    /// Builds a new unnamed PopupMenuBar for each call.
    /// </summary>
    public void ShowPopup(Point position, ICollection objects, ICommandTarget primaryCommandTarget)
    {
      PopupMenuBar bar = new PopupMenuBar(barManager, null, Guid.Empty);
      bar.ShowPopup(position, objects, primaryCommandTarget);
    }

    /// <summary>
    /// The primary target updates first and invokes when it reports NotHandled and the command is
    /// enabled. Routing continues only while status is not NotHandled. Null objects go to the
    /// global command service. With several objects, the provider of each distinct type is updated
    /// in first-seen order, and the first one that reports NotHandled for an enabled command is
    /// invoked and ends that loop.
    /// </summary>
    public CommandStatus InvokeCommand(ICommand command, ICollection objects, ICommandTarget primaryCommandTarget)
    {
      CommandStatus status = CommandStatus.NotCommandTarget;
      if (primaryCommandTarget != null)
      {
        status = primaryCommandTarget.UpdateCommand(command, objects);
        if (status == CommandStatus.NotHandled && command.Enabled)
          status = primaryCommandTarget.InvokeCommand(command, objects);
      }

      if (status != CommandStatus.NotHandled)
      {
        if (objects == null)
          ((ICommandTarget)ServiceManager.Commands).InvokeCommand(command, null);
        else
        {
          #region process selection popups
          if (objects.Count > 1)
          {
            IList<Type> types = new List<Type>(objects.Count);
            foreach (object item in objects)
            {
              Type type = item.GetType();
              if (!types.Contains(type))
                types.Add(type);
            }

            foreach (Type type in types)
            {
              IPopupProvider provider = providers[type] as IPopupProvider;
              if (provider != null)
              {
                popupMenuVisible = true;
                try
                {
                  status = provider.UpdateCommand(command, objects);
                }
                finally
                {
                  popupMenuVisible = false;
                }
                if (status == CommandStatus.NotHandled && command.Enabled)
                {
                  status = provider.InvokeCommand(command, objects);
                  break;
                }
              }
            }
          }
          #endregion

          // Each item starts from the same parent status, so one item's result does not gate the
          // next. The value returned is that of the last item, and an empty collection returns
          // status unchanged.
          if (status != CommandStatus.NotHandled)
          {
            CommandStatus parentStatus = status;
            foreach (object item in objects)
            {
              status = parentStatus;
              if (primaryCommandTarget != null)
                status = primaryCommandTarget.InvokeCommand(command, item);
              if (status != CommandStatus.NotHandled)
              {
                IPopupProvider provider = providers[item.GetType()] as IPopupProvider;
                if (provider != null)
                  status = provider.InvokeCommand(command, item);
              }
            }
          }
        }
      }
      return status;
    }

    /// <summary>
    /// Returns only the status; the keep-or-drop result of CheckUpdateCommand is discarded.
    /// </summary>
    public CommandStatus UpdateCommand(ICommand command, ICollection objects, ICommandTarget primaryCommandTarget)
    {
      CommandStatus status = CommandStatus.NotCommandTarget;
      CheckUpdateCommand(command, objects, primaryCommandTarget, ref status);
      return status;
    }

    /// <summary>
    /// Gathers popup commands first from the primary target, if it is a provider, and then from
    /// each object's provider; the first CommandInfo for a command wins. UpdateCommands then
    /// filters the set, and an empty result gets the NoCommands placeholder.
    /// </summary>
    public Hashtable GetCommands(ICommand command, ICollection objects, ICommandTarget primaryCommandTarget)
    {
      popupMenuVisible = true;
      try
      {
        Hashtable commands = new Hashtable();
        IPopupProvider provider = primaryCommandTarget as IPopupProvider;
        if (provider != null)
          MergeCommands(command, objects, provider, commands);
        foreach (object item in objects)
          MergeCommands(command, item, providers[item.GetType()] as IPopupProvider, commands);

        UpdateCommands(commands, objects, primaryCommandTarget);
        if (commands.Count == 0)
        {
          if (noCommandsInfo.Command == null)
          {
            ICommand noCommands = ServiceManager.Commands.FindCommand("NoCommands", "Standard");
            noCommandsInfo = new CommandInfo(noCommands, 0, CommandBarControlType.Button);
          }
          if (noCommandsInfo.Command != null)
            commands.Add(noCommandsInfo.Command, noCommandsInfo);
        }
        return commands;
      }
      finally
      {
        popupMenuVisible = false;
      }
    }

    /// <summary>
    /// A null provider, or a null list from it, contributes nothing.
    /// </summary>
    private void MergeCommands(ICommand command, object objectItem, IPopupProvider popupProvider, Hashtable commands)
    {
      if (popupProvider != null)
      {
        IList<CommandInfo> popupCommands = popupProvider.GetPopupCommands(objectItem, command);
        if (popupCommands != null)
          foreach (CommandInfo info in popupCommands)
            if (!commands.Contains(info.Command))
              commands.Add(info.Command, info);
      }
    }

    /// <summary>
    /// Resets Enabled, Visible and, for Default, the text and tooltip from Behaviour before any
    /// target sees the command. It returns false to have UpdateCommands drop the command. For
    /// example, with null objects, a primary result of NotHandled keeps the command if it is
    /// visible and drops it if hidden.
    /// </summary>
    private bool CheckUpdateCommand(ICommand command, ICollection objects, ICommandTarget primaryCommandTarget, ref CommandStatus status)
    {
      command.Enabled = (command.Behaviour & CommandBehaviour.Disabled) == 0;
      command.Visible = (command.Behaviour & CommandBehaviour.Hidden) == 0;
      if ((command.Behaviour & CommandBehaviour.Default) != 0)
      {
        Command cmd = (Command)command;
        command.Text = cmd.DefaultText;
        command.ToolTip = cmd.DefaultToolTip;
      }
      if (primaryCommandTarget != null)
      {
        status = primaryCommandTarget.UpdateCommand(command, objects);
        if (status == CommandStatus.NotHandled && !command.Visible)
          return false;
      }

      if (status != CommandStatus.NotHandled)
      {
        if (objects == null)
          ((ICommandTarget)ServiceManager.Commands).UpdateCommand(command, null);
        else
        {
          #region process selection popups
          if (objects.Count > 1)
          {
            IList<Type> types = new List<Type>(objects.Count);
            foreach (object item in objects)
            {
              Type type = item.GetType();
              if (!types.Contains(type))
                types.Add(type);
            }

            foreach (Type type in types)
            {
              IPopupProvider provider = providers[type] as IPopupProvider;
              if (provider != null)
              {
                status = provider.UpdateCommand(command, objects);
                if (status == CommandStatus.NotHandled && !command.Visible)
                  return false;
              }
            }
          }
          #endregion

          // In this loop an item that ends with any status other than NotHandled, or leaves the
          // command hidden, ends the check with false. A true result needs every item to end
          // NotHandled with the command visible.
          if (status != CommandStatus.NotHandled)
          {
            CommandStatus parentStatus = status;
            foreach (object item in objects)
            {
              status = parentStatus;
              if (primaryCommandTarget != null)
                status = primaryCommandTarget.UpdateCommand(command, item);
              if (status != CommandStatus.NotHandled)
              {
                IPopupProvider provider = providers[item.GetType()] as IPopupProvider;
                if (provider != null)
                  status = provider.UpdateCommand(command, item);
              }
              if (status != CommandStatus.NotHandled || !command.Visible)
                return false;
            }
          }
        }
      }

      return true;
    }

    /// <summary>
    /// Each command is checked from a fresh NotCommandTarget status. Removals are collected first
    /// because a Hashtable cannot be changed while its Values are being enumerated.
    /// </summary>
    private void UpdateCommands(Hashtable commands, ICollection objects, ICommandTarget primaryCommandTarget)
    {
      ArrayList remove = new ArrayList();
      foreach (CommandInfo info in commands.Values)
      {
        CommandStatus status = CommandStatus.NotCommandTarget;
        if (!CheckUpdateCommand(info.Command, objects, primaryCommandTarget, ref status))
          remove.Add(info.Command);
      }

      foreach (ICommand command in remove)
        commands.Remove(command);
    }

    #endregion popup support

    #endregion Methods
  }

  #endregion CommandBarService
}
