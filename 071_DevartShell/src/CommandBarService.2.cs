/*
 * Keeps the collection of command bars, records bar and control definitions, writes them to a
 * cache stream and rebuilds them from it, sends popup-menu commands to handlers, and captures keys
 * while a popup menu is open. AddCommandBar and the AddBarControl methods fill flat lists, and
 * SaveToCache nests those lists by parent and writes them once. LoadFromCache reads the same
 * layout back and builds real objects through abstract factory methods that derived classes
 * implement. Popup commands pass through a primary command target, then per-type popup providers
 * from a cache, then the global command service, and the chain stops at
 * CommandStatus.DefaultProcessing. When any popup menu opens, the service tracks it and may
 * install a low-level keyboard hook that sends keys to the menu until it closes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using DevExpress.XtraBars;
using Devart.Common;
using System.IO;
using Devart.Shell.Common;
using System.Diagnostics.CodeAnalysis;

namespace Devart.Shell
{
  internal abstract class CommandBarService : CollectionBase, ICommandBarService, IPopupService, ICacheable
  {
    #region Fields

    /// <summary>
    /// Used by the abstract factories and by IsBarControlActive; this file never assigns it, so
    /// derived classes must set it before those paths run.
    /// </summary>
    protected BarManager barManager;
    /// <summary>
    /// Built once in Initialize and reused, so the same delegate instance can be detached from
    /// CloseUp in HidePopup.
    /// </summary>
    protected EventHandler onPopupClosed;
    /// <summary>
    /// The popup menu most recently shown through PopupMenu.MenuShow; the keyboard hook only acts
    /// while this is non-null.
    /// </summary>
    protected PopupMenu curPopupMenu;
    /// <summary>
    /// Set when a popup opens while a mouse button is still held down; this file never reads or
    /// clears it.
    /// </summary>
    protected bool ignoreMouseKeyUp;
    /// <summary>
    /// Guards Initialize so that repeated LoadFromCache calls do not subscribe to MenuShow or load
    /// the module more than once.
    /// </summary>
    private bool initialized;
    /// <summary>
    /// Cached placeholder entry for an empty popup; it stays without a command until the NoCommands
    /// lookup succeeds.
    /// </summary>
    private CommandInfo noCommandsInfo;
    /// <summary>
    /// Forced true while popup providers are queried, so PopupMenuVisible reports a popup context
    /// even before any menu is shown.
    /// </summary>
    private bool popupMenuVisible;

    #endregion Fields

    #region hooks

    /// <summary>
    /// Signature used to queue a captured key onto the synchronizing invoker, so the popup receives
    /// it outside the hook callback.
    /// </summary>
    protected delegate void KBEventHandler(Keys key, bool down);

    /// <summary>
    /// Win32 hook id for the low-level keyboard hook, whose lParam points to a KBDLLHOOKSTRUCT.
    /// </summary>
    private const int WH_KEYBOARD_LL = 13;

    /// <summary>
    ///  add a hook to process the keyboard input
    /// </summary>
    protected IntPtr pThisModule = IntPtr.Zero;
    /// <summary>
    /// Handle of the installed hook; non-zero only between SetupHooks and the next HidePopup.
    /// </summary>
    protected IntPtr pKeyboardHook;
    /// <summary>
    /// The delegate passed to SetWindowsHookEx is held in this field so the garbage collector does
    /// not reclaim it while native code still calls it.
    /// </summary>
    protected UnsafeNativeMethods.Hook keyboardHook;

    #endregion hooks

    #region Initialization
    /// <summary>
    /// Called lazily from the first LoadFromCache, so a popup is not tracked and no hook can be
    /// installed before cached data has been loaded.
    /// </summary>
    protected virtual void Initialize()
    {
      keyboardHook = new UnsafeNativeMethods.Hook(this.KeyboardHook);

      // The assembly's own path is marshalled to a native wide string so LoadLibraryW can return
      // this module's handle, which SetWindowsHookEx needs as its hMod argument.
      IntPtr pModuleName = Marshal.StringToHGlobalUni(Assembly.GetExecutingAssembly().Location);
      pThisModule = UnsafeNativeMethods.LoadLibraryW(pModuleName);
      // The unmanaged string is needed only for the LoadLibraryW call and is freed at once.
      Marshal.FreeHGlobal(pModuleName);

      onPopupClosed = new EventHandler(this.popupMenu_CloseUp);
      // MenuShow is a static event, so every PopupMenu shown anywhere in the process passes
      // through OnShowPopupMenu.
      PopupMenu.MenuShow += new EventHandler(this.OnShowPopupMenu);
    }
    #endregion Initialization

    #region Properties

    /// <summary>
    /// Gets a CommandBar in the collection by index.
    /// </summary>
    public ICommandBar this[int index]
    {
      get { return (ICommandBar)List[index]; }
    }
    /// <summary>
    /// Gets a CommandBar in the collection by its name.
    /// </summary>
    public ICommandBar this[string name]
    {
      // Linear search with case-sensitive string equality; the first bar with that name wins and
      // null is returned when none matches.
      get
      {
        foreach (ICommandBar commandBar in List)
        {
          if (commandBar.Name == name)
            return commandBar;
        }
        return null;
      }
    }

    public bool PopupMenuVisible
    {
      // True while the flag is forced during provider queries, or while the tracked popup is
      // actually on screen.
      get { return popupMenuVisible || (curPopupMenu != null && curPopupMenu.Visible); }
      internal set { popupMenuVisible = value; }
    }

    #endregion Properties

    #region Methods

    /// <summary>
    /// Does nothing when no bar has that name or when the bar is not a PopupMenuBar.
    /// </summary>
    public void ShowPopup(string popupMenuBarName, Point position, ICommandTarget primaryCommandTarget)
    {
      PopupMenuBar popupMenuBar = this[popupMenuBarName] as PopupMenuBar;
      if (popupMenuBar != null)
        popupMenuBar.ShowPopup(position, primaryCommandTarget);
    }

    /// <summary>
    /// Refreshes command state only for visible status bars and the visible menu bar named
    /// CRMainMenu, and returns early when the command service is not loaded yet.
    /// </summary>
    public virtual void UpdateControls()
    {
      if (!ServiceManager.IsServiceLoaded<ICommandService>())
        return;

      List<IInternalBarControl> barControls = new List<IInternalBarControl>();
      List<ICommand> commands = new List<ICommand>();

      for (int i = List.Count - 1; i >= 0; i--)
      {
        IInternalCommandBar commandBar = (IInternalCommandBar)List[i];
        if (commandBar.Visible && (
          commandBar.Type == CommandBarType.StatusBar ||
          commandBar.Type == CommandBarType.MenuBar && commandBar.Name == "CRMainMenu"))
        {
          foreach (IInternalBarControl barControl in EnumerateControls(commandBar))
          {
            if (barControl.Command != null)
            {
              // Each control is prepared before its command is updated and is finalized afterwards
              // through UpdateState, so the two lists must stay filled in step.
              barControl.PrepareForUpdate();
              barControls.Add(barControl);
              commands.Add(barControl.Command);
            }
          }
        }
      }

      // Ordinal sort by group, then by name, puts each group's commands next to each other. For
      // example, groups [Edit, File, Edit] become [Edit, Edit, File], so the loop below fetches
      // the target chain twice instead of three times.
      commands.Sort(delegate(ICommand x, ICommand y)
      {
        int result;
        result = string.CompareOrdinal(x.Group, y.Group);
        if (result != 0)
          return result;
        return string.CompareOrdinal(x.Name, y.Name);
      });

      string lastCommandGroup = null;
      List<ICommandTargetItem> commandTargetItems = null;

      ICommandServiceEx commandService = (ICommandServiceEx)ServiceManager.Commands;
      foreach (ICommand command in commands)
      {
        // The target chain is fetched again only when the group changes, which relies on the sort
        // above.
        if (lastCommandGroup != command.Group)
        {
          lastCommandGroup = command.Group;
          commandTargetItems = new List<ICommandTargetItem>(commandService.GetCommandTargetChain(command.Group));
        }
        commandService.UpdateCommand(command, commandTargetItems);
      }

      foreach (IInternalBarControl barControl in barControls)
      {
        barControl.UpdateState(false);
      }

      // Both lists are local to the method, so clearing them only releases references early.
      barControls.Clear();
      commands.Clear();
    }

    public virtual void Unload()
    {
    }

    /// <summary>
    /// Iterator over the bar's own controls; derived classes may override EnumerateControls to add
    /// nested controls.
    /// </summary>
    protected IEnumerable EnumerateCommandBarControls(IInternalCommandBar commandBar)
    {
      foreach (IInternalBarControl barControl in commandBar.Controls)
        yield return barControl;
    }

    protected virtual IEnumerable EnumerateControls(IInternalCommandBar commandBar)
    {
      return EnumerateCommandBarControls(commandBar);
    }

    /// <summary>
    /// Tables are searched most specific first, so a binding in the active context hides a Global
    /// binding for the same command.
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
    /// Returns the active context's table followed by each table it inherits from, then the Global
    /// table. When the context itself is named Global, Global is reached through the inheritance
    /// chain and is not added a second time. Without a shortcut manager or an active scheme, the
    /// list is empty.
    /// </summary>
    internal static IList GetActiveShortcutTables()
    {
      ArrayList result = new ArrayList(2);
      IShortcutManager shortcutManager = ServiceManager.Shortcuts;
      if (shortcutManager == null)
        return result;
      IShortcutScheme scheme = shortcutManager.ActiveScheme;
      if (scheme == null)
        return result;
      IShortcutContext context = shortcutManager.ActiveContext;
      if (context != null)
      {
        for (IShortcutTable table = scheme.ShortcutTables[context.Name]; table != null; table = table.InheritedTable)
          result.Add(table);
      }
      if (context == null || context.Name != "Global")
      {
        IShortcutTable table = scheme.ShortcutTables["Global"];
        if (table != null)
          result.Add(table);
      }
      return result;
    }

    internal bool IsBarControlActive()
    {
      return barManager.SelectionInfo.ActiveBarControl != null;
    }

    #region Pupup and popup menus

    /// <summary>
    /// Checks if key is pressed.
    /// </summary>
    /// <param name="vkCode">virtual key code</param>
    /// <returns>true if key is pressed</returns>
    protected bool IsKeyPressed(int vkCode)
    {
      // The high bit of GetAsyncKeyState is set while the key is physically down at the moment of
      // the call.
      return (UnsafeNativeMethods.GetAsyncKeyState(vkCode) & 0x8000) != 0;
    }

    private void popupMenu_CloseUp(object sender, EventArgs e)
    {
      HidePopup();
    }

    /// <summary>
    /// The global low-level hook (thread id 0) is skipped only when running inside Visual Studio
    /// with the dialog owner being the main window itself.
    /// </summary>
    protected virtual void SetupHooks()
    {
      if (ServiceManager.Shell.IdeType != IdeType.VisualStudio || ServiceManager.Windows.DialogOwner.Handle != ServiceManager.MainWindow.Handle)
      {
        pKeyboardHook = UnsafeNativeMethods.SetWindowsHookEx(WH_KEYBOARD_LL, keyboardHook, pThisModule, 0);
      }
    }

    /// <summary>
    /// Detaches CloseUp before hiding, so the CloseUp raised by HidePopup does not re-enter this
    /// method through popupMenu_CloseUp. It then removes the keyboard hook, and it is safe to call
    /// repeatedly because both steps are guarded.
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
    /// nCode 0 is HC_ACTION, the only code for which the hook may inspect the event. If the tracked
    /// popup is no longer visible, the hook removes itself through HidePopup.
    /// </summary>
    private int KeyboardHook(int nCode, IntPtr wParam, IntPtr lParam)
    {
      if (nCode == 0 && curPopupMenu != null)
      {
        if (curPopupMenu.Visible)
        {
          // KBDLLHOOKSTRUCT holds vkCode at offset 0 and flags at offset 8; flag bit 0x80 marks a
          // key-up.
          int vkCode = Marshal.ReadInt32(lParam, 0);
          int flags = Marshal.ReadInt32(lParam, 8);//  KeyEvent.Flags;
          bool hide = false;
          bool pass = false;
          bool down = (flags & 0x80) == 0;
          // Enter and unlisted keys are sent to the popup and their key-down is swallowed. Alt,
          // Escape and F10 close the popup and swallow the key-down. Windows keys and F1 close the
          // popup and still reach the system.
          switch ((Keys)vkCode)
          {
            case Keys.Return: hide = false; pass = false; break;
            case Keys.Menu:
            case Keys.Escape:
            case Keys.F10:
            case Keys.LMenu:
            case Keys.RMenu: hide = true; pass = false; break;
            case Keys.LWin:
            case Keys.RWin:
            case Keys.F1: hide = true; pass = true; break;
          }
          // Sent with BeginInvoke so the popup's key handling runs later, not inside the hook
          // callback.
          if (!hide)
          {
            ((ISynchronizeInvoke)ServiceManager.SyncInvoke).BeginInvoke(new KBEventHandler(DoKBEvent), new object[] { (Keys)vkCode, down });
          }
          if (hide)
            HidePopup();
          // Returning non-zero stops the key-down from reaching other hooks and the focused
          // window; key-ups always continue down the chain.
          if (!pass && down)
            return -1;
        }
        else
          HidePopup();
      }
      return UnsafeNativeMethods.CallNextHookEx(pKeyboardHook, nCode, wParam, lParam);
    }
    private void DoKBEvent(Keys key, bool down)
    {
      // Visibility is checked again because the popup may have closed between the queueing in the
      // hook and this call.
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
    /// Records the shown menu, hooks CloseUp so closing it removes the hook, and then possibly
    /// installs the keyboard hook.
    /// </summary>
    protected virtual void OnShowPopupMenu(object sender, EventArgs e)
    {
      if (sender is PopupMenu)
      {
        // Checks whether the menu opened while a mouse button was still down.
        if (this.IsKeyPressed((int)Keys.RButton) || this.IsKeyPressed((int)Keys.LButton))
          ignoreMouseKeyUp = true;
        curPopupMenu = (PopupMenu)sender;
        curPopupMenu.CloseUp += onPopupClosed;
        SetupHooks();
      }
    }

    #endregion Pupup and popup menus

    #region IPopupService Members
    /// <summary>
    /// Both provider methods use popupProviderCache, which SaveToCache sets to null, so they must
    /// not be called after saving.
    /// </summary>
    public IPopupProvider GetPopupProvider(Type objectType)
    {
      return popupProviderCache.GetPopupProvider(objectType);
    }

    public void RegisterPopupProvider(Type objectType, IPopupProvider provider)
    {
      popupProviderCache.AddPopupProvider(objectType, provider);
    }

    public void ShowPopup(Point position, ICollection objects, ICommandTarget primaryCommandTarget)
    {
      // A fresh PopupMenuBar with no name and an empty Guid is created for every call.
      PopupMenuBar popupMenu = new PopupMenuBar(barManager, null, Guid.Empty);
      popupMenu.ShowPopup(position, objects, primaryCommandTarget);
    }

    /// <summary>
    /// Handlers are tried in order: the primary target for the whole collection, then the provider
    /// for each distinct runtime type of the objects (only when more than one object is given),
    /// then each item through the primary target or its type's provider. Any status other than
    /// DefaultProcessing passes control to the next stage. The returned status comes from the last
    /// handler consulted, for example the last item in the per-item loop.
    /// </summary>
    public CommandStatus InvokeCommand(ICommand command, ICollection objects, ICommandTarget primaryCommandTarget)
    {
      CommandStatus commandStatus = CommandStatus.Ignored;
      if (primaryCommandTarget != null)
      {
        commandStatus = primaryCommandTarget.UpdateCommand(command, objects);
        if (commandStatus == CommandStatus.DefaultProcessing && command.Enabled)
          commandStatus = primaryCommandTarget.InvokeCommand(command, objects);
      }
      if (commandStatus != CommandStatus.DefaultProcessing)
      {
        // With no objects, the global command service handles the command; its status is not
        // stored, so the returned value stays as it was.
        if (objects == null)
        {
          ((ICommandTarget)ServiceManager.Commands).InvokeCommand(command, null);
        }
        else
        {
          if (objects.Count > 1)
          {
            // Distinct runtime types are gathered in order of first appearance, so each provider
            // is asked once even if many objects share a type.
            IList<Type> types = new List<Type>(objects.Count);
            foreach (object item in objects)
            {
              Type objectType = item.GetType();
              if (!types.Contains(objectType))
                types.Add(objectType);
            }

            foreach (Type objectType in types)
            {
              IPopupProvider popupProvider = popupProviderCache.GetPopupProvider(objectType);
              if (popupProvider != null)
              {
                // Forcing the flag makes PopupMenuVisible return true while the provider decides
                // the command's state.
                popupMenuVisible = true;
                try
                {
                  commandStatus = popupProvider.UpdateCommand(command, objects);
                }
                finally
                {
                  popupMenuVisible = false;
                }
                if (commandStatus == CommandStatus.DefaultProcessing && command.Enabled)
                {
                  commandStatus = popupProvider.InvokeCommand(command, objects);
                  // Only the first provider that accepts an enabled command invokes it; the
                  // remaining types are skipped.
                  break;
                }
              }
            }
          }

          if (commandStatus != CommandStatus.DefaultProcessing)
          {
            CommandStatus saveStatus = commandStatus;
            foreach (object item in objects)
            {
              // Each item starts from the status left by the earlier stages, so one item's result
              // does not carry over to the next.
              commandStatus = saveStatus;
              if (primaryCommandTarget != null)
                commandStatus = primaryCommandTarget.InvokeCommand(command, item);
              if (commandStatus != CommandStatus.DefaultProcessing)
              {
                IPopupProvider popupProvider = GetPopupProvider(item.GetType());
                if (popupProvider != null)
                  commandStatus = popupProvider.InvokeCommand(command, item);
              }
            }
          }
        }
      }
      return commandStatus;
    }

    /// <summary>
    /// Returns only the status; the visible or available verdict of CheckUpdateCommand is dropped.
    /// </summary>
    public CommandStatus UpdateCommand(ICommand command, ICollection objects, ICommandTarget primaryCommandTarget)
    {
      CommandStatus commandStatus = CommandStatus.Ignored;
      this.CheckUpdateCommand(command, objects, primaryCommandTarget, ref commandStatus);
      return commandStatus;
    }

    /// <summary>
    /// objects must not be null. The list is built from the primary target (when it is a popup
    /// provider) and from each object's provider, then filtered by CheckUpdateCommand. If nothing
    /// remains, the NoCommands placeholder is added when that command exists.
    /// </summary>
    public IList<CommandInfo> GetAvailableCommands(ICommand command, ICollection objects, ICommandTarget commandTarget)
    {
      Guard.ArgumentNotNull(objects, "objects");
      this.popupMenuVisible = true;
      try
      {
        IList<CommandInfo> commandInfoList = this.GetCommands(command, objects, commandTarget);
        this.RemoveNotAvailableCommands(commandInfoList, objects, commandTarget);
        if (commandInfoList.Count == 0)
          this.AddNoCommands(commandInfoList);
        return commandInfoList;
      }
      finally
      {
        this.popupMenuVisible = false;
      }
    }

    private IList<CommandInfo> GetCommands(ICommand command, 
      ICollection objects, ICommandTarget primaryCommandTarget)
    {
      IList<CommandInfo> commands = new List<CommandInfo>();

      // The primary target is merged first, so its entries keep their place ahead of duplicates
      // offered by per-object providers.
      this.MergeCommands(command, objects, 
        primaryCommandTarget as IPopupProvider, commands);

      foreach (object objectItem in objects)
        this.MergeCommands(command, objectItem, 
          this.GetPopupProvider(objectItem.GetType()), commands);

      return commands;
    }
    
    private void AddNoCommands(IList<CommandInfo> commands)
    {
      // The placeholder is looked up lazily; if the Standard/NoCommands lookup fails, it is tried
      // again on the next call and nothing is added.
      if (noCommandsInfo.Command == null)
      {
        var noCommands = ServiceManager.Commands.FindCommand("NoCommands", "Standard");
        noCommandsInfo = new CommandInfo(noCommands, 0, CommandBarControlType.Item);
      }
      if (noCommandsInfo.Command != null)
        commands.Add(noCommandsInfo);
    }

    private void RemoveNotAvailableCommands(IList<CommandInfo> commands, 
      ICollection objects, ICommandTarget commandTarget)
    {
      // After a removal the index is decremented, so the element that moved into slot i is checked
      // next.
      for (int i = 0; i < commands.Count; i++)
      {
        var status = CommandStatus.Ignored;
        if (!this.CheckUpdateCommand(commands[i].Command, objects, commandTarget, ref status))
          commands.RemoveAt(i--);
      }
    }

    /// <summary>
    /// Appends the provider's entries while skipping any command already present.
    /// </summary>
    private void MergeCommands(ICommand command, object objectItem,
      IPopupProvider popupProvider, IList<CommandInfo> commands)
    {
      if (popupProvider == null)
        return;

      var list = popupProvider.GetPopupCommands(objectItem, command);
      if (list != null)
      {
        for (int j = 0; j < list.Count; j++)
        {
          var item = list[j];

          // The entry is added first and then searched for; if an equal Command is found before
          // the last slot, the new copy is removed again. For example, with [A, B] and incoming B,
          // the search stops at index 1, 1 < 2, and the new B is removed.
          commands.Add(item);

          int index = 0;
          while (index < commands.Count)
          {
            if (object.Equals(commands[index].Command, item.Command))
              break;
            ++index;
          }
          if (index < commands.Count - 1)
            commands.RemoveAt(commands.Count - 1);
        }
      }
    }

    /// <summary>
    /// Resets Enabled, Visible and, when TextByDefault is set, Text and ToolTip from the command's
    /// behaviour flags before any handler runs, so state from earlier updates does not carry over.
    /// Returns false when a handler claims the command (DefaultProcessing) but leaves it invisible,
    /// or in the per-item stage when any item fails to claim it or hides it. Otherwise it returns
    /// true and leaves the last status in status.
    /// </summary>
    private bool CheckUpdateCommand(ICommand command, ICollection objects, 
      ICommandTarget primaryCommandTarget, ref CommandStatus status)
    {
      command.Enabled = ((command.Behaviour & CommandBehaviour.DisabledByDefault) == 0);
      command.Visible = ((command.Behaviour & CommandBehaviour.InvisibleByDefault) == 0);
      if ((command.Behaviour & CommandBehaviour.TextByDefault) != 0)
      {
        // TextByDefault is only honoured for commands that also implement ICommandEx; this cast
        // assumes that.
        ICommandEx commandEx = (ICommandEx)command;
        command.Text = commandEx.DefaultText;
        command.ToolTip = commandEx.DefaultToolTip;
      }
      if (primaryCommandTarget != null)
      {
        status = primaryCommandTarget.UpdateCommand(command, objects);
        if (status == CommandStatus.DefaultProcessing && !command.Visible)
          return false;
      }
      if (status != CommandStatus.DefaultProcessing)
      {
        if (objects == null)
        {
          ((ICommandTarget)ServiceManager.Commands).UpdateCommand(command, null);
        }
        else
        {
          // Unlike InvokeCommand, every distinct type's provider is consulted here, and the status
          // from the last provider is what the per-item stage checks.
          if (objects.Count > 1)
          {
            IList<Type> types = new List<Type>(objects.Count);
            foreach (object item in objects)
            {
              Type objectType = item.GetType();
              if (!types.Contains(objectType))
                types.Add(objectType);
            }
            
            foreach (Type objectType in types)
            {
              IPopupProvider popupProvider = GetPopupProvider(objectType);
              if (popupProvider != null)
              {
                status = popupProvider.UpdateCommand(command, objects);
                if (status == CommandStatus.DefaultProcessing && !command.Visible)
                  return false;
              }
            }
          }

          if (status != CommandStatus.DefaultProcessing)
          {
            CommandStatus saveStatus = status;
            foreach (object item in objects)
            {
              status = saveStatus;
              if (primaryCommandTarget != null)
                status = primaryCommandTarget.UpdateCommand(command, item);
              if (status != CommandStatus.DefaultProcessing)
              {
                IPopupProvider popupProvider = GetPopupProvider(item.GetType());
                if (popupProvider != null)
                  status = popupProvider.UpdateCommand(command, item);
              }
              // Every item must claim the command and leave it visible; the first one that does
              // not makes the whole command unavailable.
              if (status != CommandStatus.DefaultProcessing || !command.Visible)
                return false;
            }
          }
        }
      }
      return true;
    }

    internal bool ExistsInCommandBarTable(string name)
    {
      // Uses the name list, which SaveToCache does not clear, so it still works after the
      // registration tables have been released.
      return this.registeredCommandBars.Contains(name);
    }
    #endregion IPopupService Members

    #region Load & Save
    /// <summary>
    /// Popup providers keyed by object type; saved after the bar data and released by SaveToCache.
    /// </summary>
    private PopupProviderCache popupProviderCache = new PopupProviderCache();

    /// <summary>
    /// Bar flag bits, written in SaveCommandBar and read back in LoadCommandBar.
    /// </summary>
    private const byte cbiFlagHasCommandInfo = 1 << 0;
    private const byte cbiFlagHasVisibleAndEnabled = 1 << 1;
    private const byte cbiFlagVisibleByDefault = 1 << 2;
    private const byte cbiFlagHasActiveXGuid = 1 << 3;
    /// <summary>
    /// Control flag bits reuse the low bit values of the bar flags; they are only read in a
    /// control's own flag byte.
    /// </summary>
    private const byte cbiFlagHasAttachedCommandBar = 1 << 0;
    private const byte cbiFlagHasWidth = 1 << 1;
    private const byte cbiFlagHasShowCaption = 1 << 2;

    /// <summary>
    /// Top-level bar definitions; after ProcessRegisteredInfo, only bars with no resolvable parent
    /// remain here.
    /// </summary>
    private ArrayList registeredBars = new ArrayList();
    private ArrayList registeredControls = new ArrayList();
    /// <summary>
    /// Name-to-CommandBarInfo map used for duplicate checks and parent lookup; the first
    /// registration of a name wins.
    /// </summary>
    private Hashtable commandBarTable = new Hashtable();

    private List<string> registeredCommandBars = new List<string>();

    private void ProcessRegisteredInfo()
    {
      // Add command bar or control items from 'registeredBars' 
      // and 'registeredControls' lists according its parents.
      // Remove any items if parent is not found.
      for (int i = 0; i < registeredControls.Count; i++)
      {
        bool needToRemove = false;
        CommandControlInfo commandControlInfo = (CommandControlInfo)registeredControls[i];
        // command existence
        if (!needToRemove && ServiceManager.Commands.FindCommand(commandControlInfo.CommandName, commandControlInfo.CommandGroup) == null)
          needToRemove = true;
        // attached command bar
        if (!needToRemove && !string.IsNullOrEmpty(commandControlInfo.AttachedCommandBar))
        {
          CommandBarInfo commandBarInfo = commandBarTable[commandControlInfo.AttachedCommandBar] as CommandBarInfo;
          if ((commandControlInfo.Type != CommandBarControlType.SubItem && commandControlInfo.Type != CommandBarControlType.SplitButton && 
            commandControlInfo.Type != CommandBarControlType.Button) || commandBarInfo == null ||
            (commandBarInfo.Type != CommandBarType.PopupMenu && commandBarInfo.Type != CommandBarType.ContextMenu))
            needToRemove = true;
        }
        if (!needToRemove)
        {
          CommandBarInfo commandBarInfo = commandBarTable[commandControlInfo.CommandBarName] as CommandBarInfo;
          if (commandBarInfo == null || (commandControlInfo.Type == CommandBarControlType.SubItem || commandControlInfo.Type == CommandBarControlType.SplitButton) && 
            commandBarInfo.Type != CommandBarType.StatusBar)
            needToRemove = true;
          else
            commandBarInfo.AddItem(commandControlInfo);
        }
        if (needToRemove)
          registeredControls.RemoveAt(i--);
      }
      // Bars with a resolvable parent are moved into that parent's Items and dropped from the
      // top-level list. Popup and context menus that name a parent, and menu bars under a status
      // bar, are discarded. Bars whose parent name is unknown stay top-level.
      for (int i = 0; i < registeredBars.Count; i++)
      {
        bool needToRemove = false;
        CommandBarInfo commandBarInfo = (CommandBarInfo)registeredBars[i];
        // command existence
        if (!needToRemove && (!string.IsNullOrEmpty(commandBarInfo.CommandName) || !string.IsNullOrEmpty(commandBarInfo.CommandGroup)) && ServiceManager.Commands.FindCommand(commandBarInfo.CommandName, commandBarInfo.CommandGroup) == null)
          needToRemove = true;
        if (!needToRemove)
        {
          CommandBarInfo parentInfo = commandBarInfo.ParentName == null ? null : commandBarTable[commandBarInfo.ParentName] as CommandBarInfo;
          if ((commandBarInfo.Type == CommandBarType.PopupMenu || commandBarInfo.Type == CommandBarType.ContextMenu) && !string.IsNullOrEmpty(commandBarInfo.ParentName))
            needToRemove = true;
          else if (commandBarInfo.Type == CommandBarType.MenuBar && parentInfo != null && parentInfo.Type == CommandBarType.StatusBar)
            needToRemove = true;
          else if (parentInfo != null)
          {
            parentInfo.AddItem(commandBarInfo);
            needToRemove = true;
          }
        }
        // remove process
        if (needToRemove)
          registeredBars.RemoveAt(i--);
      }
    }

    /// <summary>
    /// Layout: type byte, flag byte, name, display name, command name and group if flagged, parent
    /// name, position int if flagged, Guid if flagged, item count as a short, then per item a bool
    /// (true for a nested bar, false for a control) followed by that item. LoadCommandBar must read
    /// fields in exactly this order.
    /// </summary>
    private void SaveCommandBar(Stream stream, CommandBarInfo info)
    {
      byte flags = 0;
      // flags definition
      switch (info.Type)
      {
        // Command info is stored only for context menus, tool bars and menu bars, and only when a
        // command name is set.
        case CommandBarType.ContextMenu:
          if (!string.IsNullOrEmpty(info.CommandName))
            flags |= cbiFlagHasCommandInfo;
          break;
        case CommandBarType.PopupMenu:
          // Only popup menus store an Id, and only when it is not Guid.Empty.
          if (info.Id != Guid.Empty)
            flags |= cbiFlagHasActiveXGuid;
          break;
        case CommandBarType.ToolBar:
        case CommandBarType.MenuBar:
          // Position and the default-visibility bit are stored only for tool bars, menu bars and
          // status bars.
          flags |= cbiFlagHasVisibleAndEnabled;
          if (!string.IsNullOrEmpty(info.CommandName))
            flags |= cbiFlagHasCommandInfo;
          if (info.DefaultVisible)
            flags |= cbiFlagVisibleByDefault;
          break;
        case CommandBarType.StatusBar:
          flags |= cbiFlagHasVisibleAndEnabled;
          if (info.DefaultVisible)
            flags |= cbiFlagVisibleByDefault;
          break;
      }
      // write data
      StreamHelper.WriteByte(stream, (byte)info.Type);
      StreamHelper.WriteByte(stream, flags);
      StreamHelper.WriteString(stream, info.Name);
      StreamHelper.WriteString(stream, info.DisplayName);
      if ((flags & cbiFlagHasCommandInfo) != 0)
      {
        StreamHelper.WriteString(stream, info.CommandName);
        StreamHelper.WriteString(stream, info.CommandGroup);
      }
      StreamHelper.WriteString(stream, info.ParentName);
      if ((flags & cbiFlagHasVisibleAndEnabled) != 0)
        StreamHelper.WriteInt(stream, info.Position);
      if ((flags & cbiFlagHasActiveXGuid) != 0)
        StreamHelper.WriteGuid(stream, info.Id);
      // The count is written as a short, so the item count must fit that range for LoadCommandBar
      // to read the same value back.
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
    /// Layout: type byte, flag byte, command name, command group, position int, attached bar name
    /// if flagged, width short if flagged; ShowCaption is carried only as a flag bit.
    /// </summary>
    private void SaveCommandControl(Stream stream, CommandControlInfo info)
    {
      byte flags = 0;
      switch (info.Type)
      {
        // Button-like controls never store width or ShowCaption, only an optional attached bar.
        case CommandBarControlType.SubItem:
        case CommandBarControlType.SplitButton:
        case CommandBarControlType.Button:
          if (!string.IsNullOrEmpty(info.AttachedCommandBar))
            flags |= cbiFlagHasAttachedCommandBar;
          break;
        case CommandBarControlType.Item:
          if (info.ShowCaption)
            flags |= cbiFlagHasShowCaption;
          break;
        // Every other control type, such as combo boxes, stores its width and may set ShowCaption.
        default:
          flags |= cbiFlagHasWidth;
          if (info.ShowCaption)
            flags |= cbiFlagHasShowCaption;
          break;
      }
      StreamHelper.WriteByte(stream, (byte)info.Type);
      StreamHelper.WriteByte(stream, flags);
      StreamHelper.WriteString(stream, info.CommandName);
      StreamHelper.WriteString(stream, info.CommandGroup);
      StreamHelper.WriteInt(stream, info.Position);
      if ((flags & cbiFlagHasAttachedCommandBar) != 0)
        StreamHelper.WriteString(stream, info.AttachedCommandBar);
      if ((flags & cbiFlagHasWidth) != 0)
        StreamHelper.WriteShort(stream, info.Width);
    }

    #region Load

    /// <summary>
    /// Collects (attached bar name, control) pairs while loading; it exists only during
    /// LoadFromCache.
    /// </summary>
    private ArrayList commandBarsToAttach;

    /// <summary>
    /// Mirrors SaveCommandBar field by field. Position defaults to -1 and Id to Guid.Empty when
    /// their flags are absent. Nested items are created with the new bar as their parent.
    /// </summary>
    private void LoadCommandBar(Stream stream, ICommandBar parentBar)
    {
      CommandBarType type = (CommandBarType)StreamHelper.ReadByte(stream);
      byte flags = StreamHelper.ReadByte(stream);
      string name = StreamHelper.ReadString(stream);
      string displayName = StreamHelper.ReadString(stream);
      string commandName = (flags & cbiFlagHasCommandInfo) != 0 ? StreamHelper.ReadString(stream) : null;
      string commandGroup = (flags & cbiFlagHasCommandInfo) != 0 ? StreamHelper.ReadString(stream) : null;
      string parent = StreamHelper.ReadString(stream);
      int position = (flags & cbiFlagHasVisibleAndEnabled) != 0 ? StreamHelper.ReadInt(stream) : -1;
      bool defaultVisible = (flags & cbiFlagVisibleByDefault) != 0;
      Guid id = (flags & cbiFlagHasActiveXGuid) != 0 ? StreamHelper.ReadGuid(stream) : Guid.Empty;
      ICommand command = ServiceManager.Commands.FindCommand(commandName, commandGroup);
      ICommandBar commandBar = CreateCommandBar(type, name, displayName, command, parent, position, id, parentBar, defaultVisible);
      int itemCount = StreamHelper.ReadShort(stream);
      for (int i = 0; i < itemCount; i++)
      {
        if (StreamHelper.ReadBool(stream))
          LoadCommandBar(stream, commandBar);
        else
          LoadCommandControl(stream, commandBar);
      }
    }

    /// <summary>
    /// Every field is read even when parentBar is null, so the stream stays aligned for the entries
    /// that follow.
    /// </summary>
    private void LoadCommandControl(Stream stream, ICommandBar parentBar)
    {
      CommandBarControlType type = (CommandBarControlType)StreamHelper.ReadByte(stream);
      byte flags = StreamHelper.ReadByte(stream);
      string commandName = StreamHelper.ReadString(stream);
      string commandGroup = StreamHelper.ReadString(stream);
      int position = StreamHelper.ReadInt(stream);
      string attachedCommandBar = (flags & cbiFlagHasAttachedCommandBar) != 0 ? StreamHelper.ReadString(stream) : null;
      // Width defaults to 0 when not stored, unlike the 100 used at registration.
      int width = (flags & cbiFlagHasWidth) != 0 ? StreamHelper.ReadShort(stream) : 0;
      bool showCaption = (flags & cbiFlagHasShowCaption) != 0;
      if (parentBar != null)
      {
        ICommand command = ServiceManager.Commands.FindCommand(commandName, commandGroup);
        ICommandBarControl commandControl = CreateCommandControl(type, command, parentBar.Name, position, width, showCaption, parentBar);
        // Attaching is deferred because the target bar may appear later in the stream than the
        // control.
        if (commandControl != null && !string.IsNullOrEmpty(attachedCommandBar))
          commandBarsToAttach.Add(new DictionaryEntry(attachedCommandBar, commandControl));
      }
    }
    #endregion Load

    /// <summary>
    /// A name that is already registered is ignored, so the first definition of a bar is the one
    /// kept.
    /// </summary>
    public void AddCommandBar(CommandBarType type, string name, string displayName, string parentName, int position, bool defaultVisible, string commandName, string commandGroup, Guid id)
    {
      if (commandBarTable[name] != null)
        return;
      CommandBarInfo commandBarInfo = new CommandBarInfo(type, name, displayName, commandName, commandGroup,
          parentName, position, defaultVisible, id);
      registeredBars.Add(commandBarInfo);
      commandBarTable[name] = commandBarInfo;
      this.registeredCommandBars.Add(name);
    }

    public void AddBarControl(CommandBarControlType type, string commandName, string commandGroup,
        string commandBarName, int position, string attachedCommandBar)
    {
      // Plain controls get the default width of 100 and ShowCaption off.
      CommandControlInfo commandControlInfo = new CommandControlInfo(type, commandName, commandGroup, commandBarName,
          position, attachedCommandBar, 100, false);
      registeredControls.Add(commandControlInfo);
    }

    public void AddBarControl(CommandBarControlType type, string commandName, string commandGroup,
        string commandBarName, int position, CommandBarItemFlags flags)
    {
      // flags is compared for equality with BeginAGroup and passed in the ShowCaption argument
      // slot, so combined flag values give false.
      CommandControlInfo commandControlInfo = new CommandControlInfo(type, commandName, commandGroup, commandBarName,
          position, null, 100, flags == CommandBarItemFlags.BeginAGroup);
      registeredControls.Add(commandControlInfo);
    }

    public void AddBarComboBox(CommandBarControlType type, string commandName, string commandGroup,
        string commandBarName, int position, int width, bool showCaption)
    {
      CommandControlInfo commandControlInfo = new CommandControlInfo(type, commandName, commandGroup, commandBarName,
          position, null, width, showCaption);
      registeredControls.Add(commandControlInfo);
    }

    public virtual void DiscardLoadedData()
    {
    }

    /// <summary>
    /// Reads what SaveToCache wrote: bar count, bar trees, then the popup provider cache.
    /// Attachments are resolved only after every bar exists, and names that do not match any bar in
    /// the collection are skipped.
    /// </summary>
    public virtual void LoadFromCache(Stream stream)
    {
      if (!initialized)
      {
        initialized = true;
        Initialize();
      }
      commandBarsToAttach = new ArrayList();
      int barCount = StreamHelper.ReadInt(stream);
      for (int i = 0; i < barCount; i++)
        LoadCommandBar(stream, null);
      foreach (DictionaryEntry commandBarInfo in commandBarsToAttach)
      {
        ICommandBar commandBar = this[(string)commandBarInfo.Key];
        if (commandBar != null)
        {
          AttachCommandBarToControl(commandBar, (ICommandBarControl)commandBarInfo.Value);
        }
      }
      commandBarsToAttach.Clear();
      commandBarsToAttach = null;
      popupProviderCache.LoadFromCache(stream);
    }

    protected abstract ICommandBar CreateCommandBar(CommandBarType type, string name, string displayName, ICommand command, string parentName, int position, Guid id, ICommandBar parentBar, bool defaultVisible);
    protected abstract ICommandBarControl CreateCommandControl(CommandBarControlType type, ICommand command, string commandBarName, int position, int width, bool showCaption, ICommandBar parentBar);
    protected abstract void AttachCommandBarToControl(ICommandBar commandBar, ICommandBarControl commandControl);

    /// <summary>
    /// Nests the registered definitions, writes them, and then releases the registration lists, the
    /// name table and the provider cache. Registration methods, ProcessRegisteredInfo and provider
    /// lookups must therefore not run on this instance after saving.
    /// </summary>
    public virtual void SaveToCache(Stream stream)
    {
      ProcessRegisteredInfo();
      StreamHelper.WriteInt(stream, registeredBars.Count);
      foreach (CommandBarInfo item in registeredBars)
        SaveCommandBar(stream, item);
      popupProviderCache.SaveToCache(stream);
      popupProviderCache.Clear();
      popupProviderCache = null;
      registeredBars.Clear();
      registeredBars = null;
      registeredControls.Clear();
      registeredControls = null;
      commandBarTable.Clear();
      commandBarTable = null;
    }
    #endregion Load & Save

    #endregion Methods
  }

  /// <summary>
  /// Intermediate tree node used during registration and saving; Items holds nested CommandBarInfo
  /// and CommandControlInfo entries.
  /// </summary>
  internal sealed class CommandBarInfo
  {
    public CommandBarType Type;
    public string Name;
    public string DisplayName;
    public string CommandName;
    public string CommandGroup;
    public string ParentName;
    public int Position;
    public bool DefaultVisible;
    public Guid Id;
    public ArrayList Items;

    public CommandBarInfo(CommandBarType type, string name, string displayName, string commandName, string commandGroup, string parentName, int position, bool defaultVisible, Guid id)
    {
      this.Type = type;
      this.Name = name;
      this.DisplayName = displayName;
      this.CommandName = commandName;
      this.CommandGroup = commandGroup;
      this.ParentName = parentName;
      this.Position = position;
      this.DefaultVisible = defaultVisible;
      this.Id = id;
      this.Items = new ArrayList();
    }

    /// <summary>
    /// Keeps Items in descending Position order. A new entry goes before the first existing entry
    /// whose position is less than or equal to its own, so ties put the newer entry first. For
    /// example, with [30, 10], adding 20 stops at index 1 and gives [30, 20, 10].
    /// </summary>
    public void AddItem(object info)
    {
      int position;
      int i = 0;
      while (i < this.Items.Count)
      {
        object item = this.Items[i];
        position = info is CommandBarInfo ? ((CommandBarInfo)info).Position : ((CommandControlInfo)info).Position;
        int pos = item is CommandBarInfo ? ((CommandBarInfo)item).Position : ((CommandControlInfo)item).Position;
        if (position >= pos)
          break;
        i++;
      }
      this.Items.Insert(i, info);
    }

  }
}
