/*
 * Holds the application's command bars and manages their definitions, cache, popups, keyboard hook
 * and command routing. Bar and control definitions are registered through the Add methods and
 * pruned and nested by UnloadInvalidData. SaveToCache then writes them as a tree, and
 * LoadFromCache reads that tree back through the abstract Create methods. Popup menus are tracked
 * in ActivePopup while a Win32 keyboard hook sends their keys to the bar manager. Commands for a
 * set of selected objects are updated and invoked first through a primary target, then through
 * popup providers keyed by each object's runtime type, then through the global command service.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraBars;
using Devart;
using Devart.Common;
using Devart.Shell;
using PopupCommandBar = Devart.Shell.PopupMenuBar;
using Devart.Shell.Utils;

/// <summary>
/// Represents the collection of command bars in the development environment.
/// </summary>
internal abstract class CommandBarCollection : CollectionBase, ICommandBarService, ICacheable
{
    /// <summary>
    /// Gets the command bars with the specified index.
    /// </summary>
    public ICommandBar this[int index]
    {
        get { return (ICommandBar)this.InnerList[index]; }
    }
    /// <summary>
    /// Gets the command bars with the specified name.
    /// </summary>
    public ICommandBar this[string name]
    {
        get
        {
            // Linear search by exact, case-sensitive name; the first match wins, and null is
            // returned when no bar has the name.
            foreach (ICommandBar commandBar in this.InnerList)
                if (commandBar.Name == name) return commandBar;
            return null;
        }
    }
    /// <summary>
    /// Indicates whether the popup menu is visible.
    /// </summary>
    public bool PopupMenuVisible
    {
        // Reports true while ignoreKeyRelease is set, even with no popup shown, so popup providers
        // queried by GetCommandInfos or InvokeCommand see the menu as still open.
        get { return ignoreKeyRelease || (ActivePopup != null && ActivePopup.Visible); }
    }
    /// <summary>
    /// Sets the internal flag for preventing popup command bar from being closed.
    /// </summary>
    internal void SetCommandOperation(bool flag)
    {
        ignoreKeyRelease = flag;
    }
    /// <summary>
    /// Shows a popup command bar with the specified name in the specified position.
    /// </summary>
    /// <param name="popupMenuBarName">The name of the command bar to show as a popup menu.</param>
    /// <param name="position">The localtion of the pop-up menu.</param>
    /// <param name="primaryCommandTarget">The primary command targer to use to update commands in the popup menu.</param>
    public void ShowPopup(string popupMenuBarName, Point position, ICommandTarget primaryCommandTarget)
    {
        PopupCommandBar bar = this[popupMenuBarName] as PopupCommandBar;
        if (bar != null)
            bar.ShowPopup(position, primaryCommandTarget);
    }
    /// <summary>
    /// Updates states and command checking of all command bar controls.
    /// </summary>
    public virtual void UpdateControls()
    {
        // Without a loaded command service there is nothing to update against, so the method
        // returns before touching any bar.
        if (!ServiceManager.IsServiceLoaded<ICommandService>())
            return;

        List<CommandBarElementBase> buttons = new List<CommandBarElementBase>();
        List<ICommand> buttonCommands = new List<ICommand>();
        // Every entry is cast to CommandBarContainer, so the list must hold only that type. Only
        // visible bars of type VisualStudioToolBar are refreshed, and buttons without a command
        // are skipped.
        for (int i = this.InnerList.Count - 1; i >= 0; i--)
        {
            CommandBarContainer bar = (CommandBarContainer)this.InnerList[i];
            if (bar.Visible && bar.Type == CommandBarType.VisualStudioToolBar)
            {
                foreach (CommandBarElementBase button in EnumerateControls(bar))
                {
                    if (button.Command != null)
                    {
                        button.PrepareForUpdate();
                        buttons.Add(button);
                        buttonCommands.Add(button.Command);
                    }
                }
            }
        }

        // Sorting by group, then name (ordinal), puts commands of the same group next to each
        // other. The loop below then fetches the target chain once per group: for groups Edit,
        // Edit, File it is fetched twice, not three times.
        buttonCommands.Sort(delegate(ICommand command1, ICommand command2)
        {
            int result = string.CompareOrdinal(command1.Group, command2.Group);
            if (result != 0) return result;
            return string.CompareOrdinal(command1.Name, command2.Name);
        });
        string group = null;
        List<ICommandTargetItem> cachedCommands = null;
        // ServiceManager.Commands must be an ICommandServiceEx here.
        ICommandServiceEx commandRegistry = (ICommandServiceEx)ServiceManager.Commands;
        foreach (ICommand command in buttonCommands)
        {
            // The group is compared by reference equality of strings through !=, which for string
            // is value equality, so a new chain is built only when the group text changes.
            if (group != command.Group)
            {
                group = command.Group;
                cachedCommands = new List<ICommandTargetItem>(commandRegistry.GetCommandTargetChain(command.Group));
            }
            commandRegistry.UpdateCommand(command, cachedCommands);
        }

        // Button states are applied only after every command is updated, so each button reads its
        // command's final state.
        foreach (CommandBarElementBase button in buttons)
        {
            button.UpdateState(false);
        }
        // The lists are local, so clearing them only releases references early.
        buttons.Clear();
        buttonCommands.Clear();
    }
    public virtual void Unload()
    {
    }

    /// <summary>
    /// Maps an object's runtime Type to its IPopupProvider. Lookups use the exact type, so a
    /// subclass does not find its base type's provider.
    /// </summary>
    Hashtable popupProviders = new Hashtable();
    bool isInitialized;
    protected DevExpress.XtraBars.BarManager ToolbarManager;
    protected UnsafeNativeMethods.Hook KeyboardHook;
    protected EventHandler CloseUpHandler;
    protected PopupMenu ActivePopup;
    protected bool PopupOpenedByMouse;
    /// <summary>
    /// HookModule is the handle LoadLibraryW returns for this assembly's file; it is passed to
    /// SetWindowsHookEx as the module that owns the hook procedure.
    /// </summary>
    protected IntPtr HookModule = IntPtr.Zero;
    /// <summary>
    /// Non-zero only while a hook is installed; HidePopup resets it to zero after unhooking.
    /// </summary>
    protected IntPtr HookHandle = IntPtr.Zero;
    /// <summary>
    /// While true, PopupMenuVisible reports true so the popup is treated as open during command
    /// operations.
    /// </summary>
    bool ignoreKeyRelease = false;
    /// <summary>
    /// Top-level bar definitions awaiting SaveToCache; UnloadInvalidData removes invalid bars and
    /// moves child bars into their parents.
    /// </summary>
    ArrayList cachedCommandBars = new ArrayList();
    /// <summary>
    /// Exists only during LoadFromCache; it collects (attached bar name, control) pairs that can be
    /// resolved only after every bar is created.
    /// </summary>
    ArrayList cachedCommandBarControls;
    ArrayList cachedInitCommandBarControls = new ArrayList();
    /// <summary>
    /// Name to CommandBarDefinition. UnloadInvalidData uses it to resolve parent and attached bars,
    /// and AddCommandBar uses it to reject duplicate names.
    /// </summary>
    Hashtable commandBarNameIndex = new Hashtable();
    List<string> loadedCommandBars = new List<string>();
    protected abstract ICommandBar CreateCommandBar(CommandBarType type, string name, string displayName, ICommand command,
                                  string parentName, int position, Guid id, ICommandBar parentBar, bool defaultVisible);
    protected abstract ICommandBarControl CreateCommandControl(CommandBarControlType type, ICommand command, string commandBarName, int position, int width, bool showCaption, ICommandBar parentBar);
    protected abstract void AttachCommandBarToControl(ICommandBar commandBar, ICommandBarControl commandControl);
    protected virtual void Initialize()
    {
        // Everything here depends on the "BarManager" global. Without it, ToolbarManager,
        // KeyboardHook and CloseUpHandler stay null and popup tracking is never wired up.
        if (ServiceManager.Globals.GetVariableExists("BarManager"))
        {
            this.ToolbarManager = (DevExpress.XtraBars.BarManager)ServiceManager.Globals["BarManager"];
            ToolTipController controller = ToolbarManager.GetToolTipController();
            controller.ToolTipType = DevExpress.Utils.ToolTipType.Standard;
            controller.BeforeShow += new ToolTipControllerBeforeShowEventHandler(controller_BeforeShow);

            // The delegate is kept in a field so it stays referenced for as long as native code
            // may call it through the hook.
            KeyboardHook = new UnsafeNativeMethods.Hook(this.KeyboardHookProc);
            string executingAssemblyName = System.Reflection.Assembly.GetExecutingAssembly().Location;
            // LoadLibraryW takes a pointer to a UTF-16 path, so the string is copied to unmanaged
            // memory and freed right after the call.
            IntPtr hMem = Marshal.StringToHGlobalUni(executingAssemblyName);
            this.HookModule = UnsafeNativeMethods.LoadLibraryW(hMem);
            Marshal.FreeHGlobal(hMem);
            
            this.CloseUpHandler = new EventHandler(InternalHidePopup);
            // MenuShow is a static event, so OnShowPopupMenu sees every PopupMenu shown in the
            // process, not just ones owned by this collection.
            DevExpress.XtraBars.PopupMenu.MenuShow += new EventHandler(OnShowPopupMenu);
        }
    }

    protected IEnumerable CreateControlEnumerator(CommandBarContainer commandBar)
    {
        // Yields each entry of Controls cast to CommandBarElementBase; the cast fails on an entry
        // of any other type.
        foreach (CommandBarElementBase button in commandBar.Controls)
            yield return button;
    }

    protected virtual IEnumerable EnumerateControls(CommandBarContainer commandBar)
    {
        return CreateControlEnumerator(commandBar);
    }

    internal static IShortcutTableEntry FindShortcut(ICommand command)
    {
        if (command == null)
            return null;

        // Tables are searched in the order GetShortcutTables builds them, so a binding in the
        // active context hides one for the same command in Global.
        IList tables = GetShortcutTables();
        for (int i = 0; i < tables.Count; i++)
        {
            IShortcutTableEntry entry = ((IShortcutTable)tables[i]).FindEntry(command);
            if (entry != null)
                return entry;
        }
        return null;
    }

    internal static IList GetShortcutTables()
    {
        // The list starts with room for two entries because the common case is the active context
        // table plus Global.
        ArrayList tables = new ArrayList(2);
        IShortcutManager shortcuts = ServiceManager.Shortcuts;
        if (shortcuts == null)
            return tables;
        IShortcutScheme scheme = shortcuts.ActiveScheme;
        if (scheme == null)
            return tables;
        IShortcutContext context = shortcuts.ActiveContext;
        // Walks InheritedTable from the active context's table. For a context X whose table
        // inherits Y, the result is X, Y, then Global.
        if (context != null)
            for (IShortcutTable table = scheme.ShortcutTables[context.Name]; table != null; table = table.InheritedTable)
                tables.Add(table);
        // Global is appended once at the end unless the active context is Global itself, which
        // avoids adding that table twice.
        if (context == null || context.Name != "Global")
        {
            IShortcutTable globalTable = scheme.ShortcutTables["Global"];
            if (globalTable != null)
                tables.Add(globalTable);
        }
        return tables;
    }

    internal bool HasActiveBarControl()
    {
        // Reads ToolbarManager directly, so calling this before Initialize has set the manager
        // throws.
        return ToolbarManager.SelectionInfo.ActiveBarControl != null;
    }

    void controller_BeforeShow(object sender, ToolTipControllerShowEventArgs e)
    {
        // The link under the pointer comes from the bar manager's selection state; with no link,
        // the tooltip decision is left to the controller's defaults.
        BarItemLink  link = ToolbarManager.SelectionInfo.ToolTipLink;
        if (link == null)
            return;

        ICommandBarControl button = link.Item.Tag as ICommandBarControl;
        if (button == null || button.Command == null)
            return;
            
        ((CommandBarElementBase)button).PrepareForUpdate();
        ((ICommandTarget)ServiceManager.Commands).UpdateCommand(button.Command, null);
        // A null ToolTip hides the tooltip altogether. An empty string still shows, with only the
        // shortcut suffix.
        e.Show = button.Command.ToolTip != null;
        if (e.Show)
        {
            IShortcutTableEntry entry = FindShortcut(button.Command);
            // The first shortcut found is formatted as " (keys)" with BarShortcut for a chord of
            // up to two keys. Commands without a shortcut get no suffix.
            string shortcut = entry == null ? string.Empty : 
                string.Format(System.Globalization.CultureInfo.CurrentCulture, " ({0})", new BarShortcut((Keys)entry.FirstKey, (Keys)entry.SecondKey).ToString());
            e.ToolTip = button.Command.ToolTip + shortcut;
        }
    }
            
    protected bool IsKeyDown(int virtKey)
    {
        // GetAsyncKeyState sets its high bit (0x8000) while the key is physically down at the time
        // of the call.
        return (UnsafeNativeMethods.GetAsyncKeyState(virtKey) & 0x8000) != 0;
    }
    void InternalHidePopup(object sender, EventArgs e)
    {
        HidePopup();
    }
    
    protected virtual void SetupHooks()
    {
        // The hook is installed only outside the Visual Studio IDE, or when the dialog owner is
        // not the main window. The 13 passed is the Win32 low-level keyboard hook id, with no
        // thread id, so it sees keyboard input for the whole desktop.
        if (ServiceManager.Shell.IdeType != IdeType.VisualStudio || ServiceManager.Windows.DialogOwner.Handle != ServiceManager.MainWindow.Handle)
            HookHandle = UnsafeNativeMethods.SetWindowsHookEx(13, KeyboardHook, (int)HookModule, 0);
    }
    protected delegate void KeyPressHandler(Keys key, bool down);
    /// <summary>
    /// Hides the pop-up menu.
    /// </summary>       
    protected internal virtual void HidePopup()
    {
        // The CloseUp handler is detached before the menu is hidden, so the HidePopup call below
        // does not re-enter this method through InternalHidePopup.
        if (ActivePopup != null)
        {
            ActivePopup.CloseUp -= CloseUpHandler;
            if (ActivePopup.Visible)
                ActivePopup.HidePopup();
            ActivePopup = null;
        }

        if (HookHandle != IntPtr.Zero)
        {
            // Unhooking here means the keyboard hook lives only as long as one popup; each
            // OnShowPopupMenu installs a new one.
            UnsafeNativeMethods.UnhookWindowsHookEx(HookHandle);
            HookHandle = IntPtr.Zero;
        }
    }
    int KeyboardHookProc(int code, IntPtr wParam, IntPtr lParam)
    {
        // Code 0 means the hook has a keystroke to process. Other codes, and times with no tracked
        // popup, go straight to the next hook.
        if (code == 0 && ActivePopup != null)
        {
            if (ActivePopup.Visible)
            {
                // lParam points to the low-level keyboard structure: the virtual-key code sits at
                // offset 0 and the flags at offset 8.
                int virtualKeyCode = Marshal.ReadInt32(lParam, 0);
                int flags = Marshal.ReadInt32(lParam, 8);
                bool callBack = false;
                bool isDesktopKey = false;
                Keys key = (Keys)virtualKeyCode;

                // Win and F1 close the popup and pass through to the system. Return goes to the
                // menu. Escape, Alt and F10 close the popup. Every other key goes to the menu as
                // well.
                switch (key)
                {
                    case Keys.LWin:
                    case Keys.RWin:
                    case Keys.F1:
                        callBack = true;
                        isDesktopKey = true;
                        break;
                    case Keys.Return:
                        callBack = false;
                        isDesktopKey = false;
                        break;
                    case Keys.Escape:
                    case Keys.Menu:
                    case Keys.LMenu:
                    case Keys.RMenu:
                    case Keys.F10:
                        callBack = true;
                        isDesktopKey = false;
                        break;
                    default:
                        break;
                }

                // Bit 0x80 of the flags is set on key release, so down is true for press and
                // auto-repeat events.
                bool down = (flags & 0x80) == 0;
                if (!callBack)
                    ServiceManager.SyncInvoke.BeginInvoke(new KeyPressHandler(DispatchKeyEvent), new object[] { key, down });

                if (callBack)
                    HidePopup();

                // A non-zero return swallows the key so the focused window never sees it. Only
                // presses of non-desktop keys are swallowed; releases and Win or F1 presses
                // continue down the hook chain.
                if (!isDesktopKey && down)
                    return -1;
            }
            else
                HidePopup();
        }
        return UnsafeNativeMethods.CallNextHookEx(HookHandle, code, wParam, lParam);
    }
    /// <summary>
    /// Dispatches a keystroke to the currently active command bar.
    /// </summary>
    /// <remarks>The method is invoked for a keystroke when command bar is active.</remarks>
    void DispatchKeyEvent(Keys key, bool down)
    {
        // Key events go to the manager's active bar control; they reach the menu as if the menu
        // had keyboard focus.
        if (ActivePopup != null && ActivePopup.Visible)
        {
            KeyEventArgs args = new KeyEventArgs(key);
            if (down)
                ActivePopup.Manager.SelectionInfo.ActiveBarControl.ProcessKeyDown(args);
            else
                ActivePopup.Manager.SelectionInfo.ActiveBarControl.ProcessKeyUp(args);
        }
    }
    /// <summary>
    /// Called when a popup menu is requested.
    /// </summary>
    protected virtual void OnShowPopupMenu(object sender, EventArgs e)
    {
        if (sender is PopupMenu)
        {
            // Virtual keys 1 and 2 are the left and right mouse buttons. If either is down when
            // the menu appears, the menu is taken as opened by the mouse. This is the only place
            // the flag is set, and only to true.
            if (IsKeyDown(2) || IsKeyDown(1))
                this.PopupOpenedByMouse = true;
            
            // Hooks are set up after the menu is recorded, since the hook procedure ignores input
            // while ActivePopup is null.
            ActivePopup = (PopupMenu)sender;
            ActivePopup.CloseUp += CloseUpHandler;
            SetupHooks();
        }
    }
    public IPopupProvider GetPopupProvider(Type objectType)
    {
        return this.popupProviders[objectType] as IPopupProvider;
    }
    public void RegisterPopupProvider(Type objectType, IPopupProvider provider)
    {
        // Registering again for the same type is allowed, and replaces the provider, only when the
        // new provider has the same runtime type. A provider of a different class throws a
        // MessageException.
        if (this.popupProviders.ContainsKey(objectType) && !this.popupProviders[objectType].GetType().Equals(provider.GetType()))
            throw new MessageException(string.Format(ServiceManager.CultureInfo, "Popup provider for \"{0}\" already registered.", objectType));
        this.popupProviders[objectType] = provider;
    }
    public void ShowPopup(Point position, ICollection objects, ICommandTarget primaryCommandTarget)
    {
        // A new popup bar is created for each call and filled from the given objects, instead of
        // reusing a named bar from this collection.
        PopupCommandBar popup = new PopupCommandBar(ToolbarManager, null, Guid.Empty);
        popup.ShowPopup(position, objects, primaryCommandTarget);
    }
    public CommandStatus InvokeCommand(ICommand command, ICollection objects, ICommandTarget primaryCommandTarget)
    {
  
        CommandStatus status = CommandStatus.NotSupported;
        // The primary target gets the first chance: it invokes only if its update succeeds and
        // leaves the command enabled. Any other outcome falls through to the fallbacks.
        if (primaryCommandTarget != null)
        {
            status = primaryCommandTarget.UpdateCommand(command, objects);
            if (status == CommandStatus.Succeeded && command.Enabled)
                status = primaryCommandTarget.InvokeCommand(command, objects);
        }

        // With no objects, the global command service invokes the command. Its result is not
        // captured, so status keeps the primary target's value.
        if (status != CommandStatus.Succeeded)
            if (objects == null)
            {
                ((ICommandTarget)ServiceManager.Commands).InvokeCommand(command, null);
            }
            else
            {
                // распределяем объекты по типам для вызова
                if (objects.Count > 1)
                {
                    // Distinct runtime types are collected in order of first appearance; each
                    // type's provider then receives the whole collection, and the first one that
                    // updates successfully with the command enabled invokes it.
                    IList<Type> objectTypes = new List<Type>(objects.Count);
                    foreach (object obj in objects)
                    {
                        Type type = obj.GetType();
                        if (!objectTypes.Contains(type))
                            objectTypes.Add(type);
                    }
                    foreach (Type objectType in objectTypes)
                    {
                        IPopupProvider popupProvider = this.popupProviders[objectType] as IPopupProvider;
                        if (popupProvider != null)
                        {
                            // The flag stays set only during the provider's update call, so
                            // PopupMenuVisible reports true while the provider runs.
                            ignoreKeyRelease = true;
                            try
                            {
                                status = popupProvider.UpdateCommand(command, objects);
                            }
                            finally
                            {
                                ignoreKeyRelease = false;
                            }
                            if (status == CommandStatus.Succeeded && command.Enabled)
                            {
                                status = popupProvider.InvokeCommand(command, objects);
                                break;
                            }
                        }
                    }
                }
                // Last resort: each object is invoked on its own, first on the primary target,
                // then on that object's provider. Status resets to the pre-loop value for each
                // object, so the returned status is the last object's.
                if (status != CommandStatus.Succeeded)
                {
                    CommandStatus currentStatus = status;
                    foreach (object obj in objects)
                    {
                        status = currentStatus;
                        if (primaryCommandTarget != null)
                            status = primaryCommandTarget.InvokeCommand(command, obj);
                        if (status != CommandStatus.Succeeded)
                        {
                            IPopupProvider popupProvider = popupProviders[obj.GetType()] as IPopupProvider;
                            if (popupProvider != null)
                                status = popupProvider.InvokeCommand(command, obj);
                        }
                    }
                }
            }
        return status;
    }

    public CommandStatus UpdateCommand(ICommand command, ICollection objects, ICommandTarget primaryCommandTarget)
    {
        CommandStatus status = CommandStatus.NotSupported;
        // The bool result of the private overload is discarded; callers receive only the final
        // status.
        UpdateCommand(command, objects, primaryCommandTarget, ref status);
        return status;
    }
    
    public IList<CommandInfo> GetCommandInfos(ICommand initiatedCommand, ICollection objects, ICommandTarget primaryCommandTarget)
    {
        // objects must be non-null; Guard throws for null before the flag is set.
        Guard.ArgumentNotNull(objects, "objects");
        ignoreKeyRelease = true;
        try
        {
            IList<CommandInfo> result = GetPopupCommandsInternal(initiatedCommand, objects, primaryCommandTarget);
            
            FilterCommandsByBehaviour(result, objects, primaryCommandTarget);

            // When every command is filtered out, the Standard "NoCommands" command is added, if
            // it exists, so the menu is never empty.
            if (result.Count == 0)
                AddNoCommands(result);

            return result;
        }
        finally
        {
            ignoreKeyRelease = false;
        }
    }
    
    CommandInfo noCommands;
    IList<CommandInfo> GetPopupCommandsInternal(ICommand initiatedCommand, ICollection objects, ICommandTarget primaryCommandTarget)
    {
        IList<CommandInfo> result = new List<CommandInfo>();

        // The primary target's commands come first when it is also an IPopupProvider; each
        // object's own provider follows, so earlier sources decide the order of the merged list.
        GetPopupProviderCommands(initiatedCommand, objects, primaryCommandTarget as IPopupProvider, result);
        foreach (object obj in objects)
            GetPopupProviderCommands(initiatedCommand, obj, popupProviders[obj.GetType()] as IPopupProvider, result);

        return result;
    }

    void AddNoCommands(IList<CommandInfo> result)
    {
        // The lookup is repeated on each call until "NoCommands" is found; after that the cached
        // entry is reused.
        if (noCommands.Command == null)
        {
            ICommand command = ServiceManager.Commands.FindCommand("NoCommands", "Standard");
            noCommands = new CommandInfo(command, 0, CommandBarControlType.Button);
        }
        if (noCommands.Command != null)
            result.Add(noCommands);
    }

    void FilterCommandsByBehaviour(IList<CommandInfo> result, ICollection objects, ICommandTarget primaryCommandTarget)
    {
        for (int i = 0; i < result.Count; i++)
        {
            CommandStatus status = CommandStatus.NotSupported;
            // The index is stepped back after a removal so the next item, which moved into slot i,
            // is not skipped.
            if (!UpdateCommand(result[i].Command, objects, primaryCommandTarget, ref status))
                result.RemoveAt(i--);
        }
    }

    void GetPopupProviderCommands(ICommand initiatedCommand, object context, IPopupProvider popupProvider, IList<CommandInfo> result)
    {
        if (popupProvider == null)
            return;

        IList<CommandInfo> popupProviderCommands = popupProvider.GetPopupCommands(context, initiatedCommand);
        if (popupProviderCommands != null)
            for (int i = 0; i < popupProviderCommands.Count; i++)
            {
                CommandInfo commandInfo = popupProviderCommands[i];
                // The new entry is appended, then the list is searched for the first entry with
                // the same command. If that match comes before the new last slot, the new entry is
                // a duplicate and is removed. For [A, B], adding B gives a match at 1 < 2, so it
                // is dropped; adding C matches only itself at 2 and stays.
                result.Add(commandInfo);
                int j = 0;
                for (; j < result.Count; j++)
                    if (object.Equals(result[j].Command, commandInfo.Command))
                        break;
                if (j < result.Count - 1)
                    result.RemoveAt(result.Count - 1);
            }
    }

    private bool UpdateCommand(ICommand command, ICollection objects, ICommandTarget primaryCommandTarget, ref CommandStatus status)
    {
        // Enabled, Visible and, for Hook commands, Text and ToolTip are reset from the command's
        // static defaults, so state left by an earlier update never leaks into this one.
        command.Enabled = (command.Behaviour & CommandBehaviour.Disabled) == 0;
        command.Visible = (command.Behaviour & CommandBehaviour.Hide) == 0;
        if ((command.Behaviour & CommandBehaviour.Hook) != 0)
        {
            // Hook behaviour requires the concrete Devart.Shell.Command type; any other ICommand
            // with that flag throws here.
            Devart.Shell.Command customCommand = (Devart.Shell.Command)command;
            command.Text = customCommand.DefaultText;
            command.ToolTip = customCommand.DefaultToolTip;
        }

        if (primaryCommandTarget != null)
        {
            status = primaryCommandTarget.UpdateCommand(command, objects);
            // A command hidden by a successful update is excluded (false), while a failed primary
            // update falls through to the fallbacks below.
            if (status == CommandStatus.Succeeded && !command.Visible)
                return false;
        }

        if (status != CommandStatus.Succeeded)
        {
            // With no objects the global service's result is ignored and the command counts as
            // kept, whatever state it reached.
            if (objects == null)
            {
                ((ICommandTarget)ServiceManager.Commands).UpdateCommand(command, null);
            }
            else
            {
                if (objects.Count > 1)
                {
                    IList<Type> objectTypes = new List<Type>(objects.Count);
                    foreach (object obj in objects)
                    {
                        Type type = obj.GetType();
                        if (!objectTypes.Contains(type))
                            objectTypes.Add(type);
                    }
                    // Each provider sees the whole collection, and the loop does not stop on
                    // success, so the last provider with a registration sets the status used next.
                    foreach (Type objectType in objectTypes)
                    {
                        IPopupProvider popupProvider = popupProviders[objectType] as IPopupProvider;
                        if (popupProvider != null)
                        {
                            status = popupProvider.UpdateCommand(command, objects);
                            if (status == CommandStatus.Succeeded && !command.Visible)
                                return false;
                        }
                    }
                }
                // Each object must pass on its own. If any object's update fails, or leaves the
                // command hidden, the command is dropped. With three objects where the second
                // fails, the method returns false at that object.
                if (status != CommandStatus.Succeeded)
                {
                    CommandStatus currentStatus = status;
                    foreach (object obj in objects)
                    {
                        status = currentStatus;
                        if (primaryCommandTarget != null)
                            status = primaryCommandTarget.UpdateCommand(command, obj);
                        if (status != CommandStatus.Succeeded)
                        {
                            IPopupProvider popupProvider = popupProviders[obj.GetType()] as IPopupProvider;
                            if (popupProvider != null)
                                status = popupProvider.UpdateCommand(command, obj);
                        }
                        if (status != CommandStatus.Succeeded || !command.Visible)
                            return false;
                    }
                }
            }
        }
        return true;
    }

    internal bool HasCommandBar(string bar)
    {
        // Holds the names passed to AddCommandBar, including ones later dropped by
        // UnloadInvalidData.
        return loadedCommandBars.Contains(bar);
    }

    void UnloadInvalidData()
    {
        // Control definitions are checked first and placed into their parent bars with
        // InsertSorted, so they are inside the bars before the bars themselves are nested below.
        for (int i = 0; i < this.cachedInitCommandBarControls.Count; i++)
        {
            bool unload = false;
            CommandBarControlDefinition control = (CommandBarControlDefinition)this.cachedInitCommandBarControls[i];
            // Caption and Name hold the command name and group. A control whose command cannot be
            // found is dropped.
            if (!unload && ServiceManager.Commands.FindCommand(control.Caption, control.Name) == null)
                unload = true;
            if (!unload && !string.IsNullOrEmpty(control.Text))
            {
                CommandBarDefinition cachedCommandBarControl = this.commandBarNameIndex[control.Text] as CommandBarDefinition;
                // A control with an attached bar (Text) survives only if it is an Edit, Combo or
                // MRUCombo control and the attached bar exists and is a MenuBar or ContextMenu.
                if (control.ControlType != CommandBarControlType.Combo && control.ControlType != CommandBarControlType.MRUCombo && control.ControlType != CommandBarControlType.Edit || cachedCommandBarControl == null || (cachedCommandBarControl.Type != CommandBarType.MenuBar && cachedCommandBarControl.Type != CommandBarType.ContextMenu))
                    unload = true;
            }
            if (!unload)
            {
                CommandBarDefinition commandBar = this.commandBarNameIndex[control.ToolTip] as CommandBarDefinition;
                // ToolTip holds the parent bar's name, and the parent must exist. Combo and
                // MRUCombo controls may sit only on a VisualStudioToolBar.
                if (commandBar == null || (control.ControlType == CommandBarControlType.Combo || control.ControlType == CommandBarControlType.MRUCombo) && commandBar.Type != CommandBarType.VisualStudioToolBar)
                    unload = true;
                else
                    commandBar.InsertSorted(control);
            }
            if (unload)
                this.cachedInitCommandBarControls.RemoveAt(i--);
        }
        for (int i = 0; i < this.cachedCommandBars.Count; i++)
        {
            bool unload = false;
            CommandBarDefinition commandBar = (CommandBarDefinition)this.cachedCommandBars[i];
            if (!unload)
            {
                // A bar's command is checked only when the bar names one; a bar with no command is
                // kept.
                if (!string.IsNullOrEmpty(commandBar.ToolTip) || !string.IsNullOrEmpty(commandBar.Group))
                    if (ServiceManager.Commands.FindCommand(commandBar.ToolTip, commandBar.Group) == null)
                        unload = true;
            }
            if (!unload)
            {
                CommandBarDefinition parentBar = commandBar.Text == null ? null : this.commandBarNameIndex[commandBar.Text] as CommandBarDefinition;
                // MenuBar and ContextMenu definitions with a parent name are dropped. So is a
                // Toolbox under a VisualStudioToolBar. Any other bar with a known parent moves
                // into that parent and leaves the top-level list, so only root bars remain to be
                // written.
                if ((commandBar.Type == CommandBarType.MenuBar || commandBar.Type == CommandBarType.ContextMenu) && !string.IsNullOrEmpty(commandBar.Text))
                    unload = true;
                else if ((commandBar.Type == CommandBarType.Toolbox) && parentBar != null && parentBar.Type == CommandBarType.VisualStudioToolBar)
                    unload = true;
                else if (parentBar != null)
                {
                    parentBar.InsertSorted(commandBar);
                    unload = true;
                }
            }
            if (unload)
                this.cachedCommandBars.RemoveAt(i--);
        }
    }

    void DispatcherStoreCachedCommandBarControl(Stream stream, CommandBarDefinition cachedCommandBarControl)
    {
        // Flags record which optional fields follow: 1 for command name and group, 2 for order, 4
        // for visible, 8 for an id. A visible VisualStudioToolBar with no command gets 2 | 4 = 6.
        byte flags = 0;
        switch (cachedCommandBarControl.Type)
        {
            case CommandBarType.ContextMenu:
                if (!string.IsNullOrEmpty(cachedCommandBarControl.ToolTip))
                    flags |= 1;
                break;
            case CommandBarType.MenuBar: if (cachedCommandBarControl.Id != Guid.Empty) flags |= 8; break;
            case CommandBarType.Toolbox:
                flags |= 2;
                if (!string.IsNullOrEmpty(cachedCommandBarControl.ToolTip))
                    flags |= 1;
                if (cachedCommandBarControl.Visible)
                    flags |= 4;
                break;
            case CommandBarType.VisualStudioToolBar:
                flags |= 2;
                if (cachedCommandBarControl.Visible)
                    flags |= 4;
                break;
        }

        StreamHelper.WriteByte(stream, (byte)cachedCommandBarControl.Type);
        StreamHelper.WriteByte(stream, flags);
        // Caption, Name, ToolTip, Group and Text are read back by DispatcherLoadCachedCommandBar
        // as name, display name, command name, command group and parent name, so this write order
        // and the read order must change together.
        StreamHelper.WriteString(stream, cachedCommandBarControl.Caption);
        StreamHelper.WriteString(stream, cachedCommandBarControl.Name);
        if ((flags & 1) != 0)
        {
            StreamHelper.WriteString(stream, cachedCommandBarControl.ToolTip);
            StreamHelper.WriteString(stream, cachedCommandBarControl.Group);
        }
        StreamHelper.WriteString(stream, cachedCommandBarControl.Text);
        if ((flags & 2) != 0)
        StreamHelper.WriteInt(stream, cachedCommandBarControl.Order);

        if ((flags & 8) != 0)
            StreamHelper.WriteGuid(stream, cachedCommandBarControl.Id);

        // The child count is written as a short, and each child is prefixed with a bool: true for
        // a nested bar, false for a control. The loader uses that bool to choose the matching
        // reader.
        StreamHelper.WriteShort(stream, cachedCommandBarControl.Children.Count);
        foreach (object control in cachedCommandBarControl.Children)
            if (control is CommandBarDefinition)
            {
                StreamHelper.WriteBool(stream, true);
                DispatcherStoreCachedCommandBarControl(stream, (CommandBarDefinition)control);
            }
            else
            {
                StreamHelper.WriteBool(stream, false);
                DispatcherCachedCommandBar(stream, (CommandBarControlDefinition)control);
            }
    }
    void DispatcherCachedCommandBar(Stream stream, CommandBarControlDefinition cachedCommandBar)
    {
        byte flags = 0;
        // Edit and combo controls store the attached bar, Order and flag 4. Buttons store only
        // flag 4 and load with width 0. Every other type stores Order and flag 4. Flag 4 reaches
        // CreateCommandControl as showCaption.
        switch (cachedCommandBar.ControlType)
        {
            case CommandBarControlType.Edit:
            case CommandBarControlType.MRUCombo:
            case CommandBarControlType.Combo:
                if (!string.IsNullOrEmpty(cachedCommandBar.Text))
                    flags |= 1;
                flags |= 2;
                if (cachedCommandBar.Visible)
                    flags |= 4;
                break;
            case CommandBarControlType.Button:
                if (cachedCommandBar.Visible)
                    flags |= 4;
                break;
            default:
                flags |= 2;
                if (cachedCommandBar.Visible)
                    flags |= 4;
                break;
        }

        // Caption, Name, Priority, Text and Order are read back as command name, command group,
        // position, attached bar and width, so both methods must keep the same field order and
        // types.
        StreamHelper.WriteByte(stream, (byte)cachedCommandBar.ControlType);
        StreamHelper.WriteByte(stream, flags);
        StreamHelper.WriteString(stream, cachedCommandBar.Caption);
        StreamHelper.WriteString(stream, cachedCommandBar.Name);
        StreamHelper.WriteInt(stream, cachedCommandBar.Priority);

        if ((flags & 1) != 0)
            StreamHelper.WriteString(stream, cachedCommandBar.Text);
        if ((flags & 2) != 0)
            StreamHelper.WriteShort(stream, cachedCommandBar.Order);
    }

    void DispatcherLoadCachedCommandBar(Stream stream, ICommandBar parentBar)
    {
        CommandBarType type = (CommandBarType)StreamHelper.ReadByte(stream);
        byte flags = StreamHelper.ReadByte(stream);
        string name = StreamHelper.ReadString(stream);
        string displayName = StreamHelper.ReadString(stream);
        // A bar without flag 1 gets a null command name and group, which FindCommand receives as
        // they are.
        string commandName = (flags & 1) != 0 ? StreamHelper.ReadString(stream) : null;
        string commandGroup = (flags & 1) != 0 ? StreamHelper.ReadString(stream) : null;
        string parentName = StreamHelper.ReadString(stream);
        // Bars written without flag 2 (MenuBar and ContextMenu) get position -1. Bars without flag
        // 4 load as not visible by default.
        int position = (flags & 2) != 0 ? StreamHelper.ReadInt(stream) : -1;
        bool defaultVisible = (flags & 4) != 0;
        Guid id = (flags & 8) != 0 ? StreamHelper.ReadGuid(stream) : Guid.Empty;

        ICommand command = ServiceManager.Commands.FindCommand(commandName, commandGroup);
        // The bar is created before its children are read, so each child receives it as its
        // parent.
        ICommandBar commandBar = CreateCommandBar(type, name, displayName, command, parentName, position, id, parentBar, defaultVisible);

        int count = StreamHelper.ReadShort(stream);
        for (int i = 0; i < count; i++)
            if (StreamHelper.ReadBool(stream))
                DispatcherLoadCachedCommandBar(stream, commandBar);
            else
                DispatcherLoadCachedCommandBarControl(stream, commandBar);
    }
    void DispatcherLoadCachedCommandBarControl(Stream stream, ICommandBar parentBar)
    {
        CommandBarControlType type = (CommandBarControlType)StreamHelper.ReadByte(stream);
        byte flags = StreamHelper.ReadByte(stream);
        string commandName = StreamHelper.ReadString(stream);
        string commandGroup = StreamHelper.ReadString(stream);
        int position = StreamHelper.ReadInt(stream);
        string attachedCommandBar = (flags & 1) != 0 ? StreamHelper.ReadString(stream) : null;
        // Without flag 2 the width defaults to 0; with it, the stored short is widened to int.
        int width = (flags & 2) != 0 ? StreamHelper.ReadShort(stream) : 0;
        bool defaultVisible = (flags & 4) != 0;

        // A control without a parent bar is read but not created, so the stream still advances
        // past its fields.
        if (parentBar != null)
        {
            ICommand command = ServiceManager.Commands.FindCommand(commandName, commandGroup);
            ICommandBarControl commandBarControl = CreateCommandControl(type, command, parentBar.Name, position, width, defaultVisible, parentBar);
            // The attachment is deferred because the attached bar may appear later in the stream;
            // LoadFromCache resolves these pairs once every bar exists.
            if (commandBarControl != null && !string.IsNullOrEmpty(attachedCommandBar))
                cachedCommandBarControls.Add(new DictionaryEntry(attachedCommandBar, commandBarControl));
        }
    }

    public void AddCommandBar(CommandBarType type, string name, string displayName, string parentName,
                                  int position, bool defaultVisible, string commandName, string commandGroup, Guid id)
    {
        // A duplicate name is ignored: the first definition registered under a name is the one
        // kept.
        if (commandBarNameIndex[name] != null)
            return;
        CommandBarDefinition cachedCommandBar = new CommandBarDefinition(type, name, displayName, commandName, commandGroup, parentName, position, defaultVisible, id);
        this.cachedCommandBars.Add(cachedCommandBar);
        commandBarNameIndex[name] = cachedCommandBar;
        loadedCommandBars.Add(name);
    }
    public void AddBarControl(CommandBarControlType type, string commandName, string commandGroup, string commandBarName, int position, string attachedCommandBar)
    {
        // Plain controls get width 100 and showCaption false; here the attached bar name goes
        // where AddBarComboBox passes null.
        CommandBarControlDefinition cachedCommandBarControl = new CommandBarControlDefinition(type, commandName, commandGroup, commandBarName, position, attachedCommandBar, 100, false);
        this.cachedInitCommandBarControls.Add(cachedCommandBarControl);
    }
    public void AddBarControl(CommandBarControlType type, string commandName, string commandGroup, string commandBarName, int position, CommandBarItemFlags flags)
    {
        // The First item flag fills the same slot AddBarComboBox uses for showCaption.
        CommandBarControlDefinition cachedCommandBarControl = new CommandBarControlDefinition(type, commandName, commandGroup, commandBarName, position, null, 100, flags == CommandBarItemFlags.First);
        cachedInitCommandBarControls.Add(cachedCommandBarControl);
    }
    public void AddBarComboBox(CommandBarControlType type, string commandName, string commandGroup, string commandBarName, int position, int width, bool showCaption)
    {
        CommandBarControlDefinition cachedCommandBarControl = new CommandBarControlDefinition(type, commandName, commandGroup, commandBarName, position, null, width, showCaption);
        cachedInitCommandBarControls.Add(cachedCommandBarControl);
    }
    public virtual void DiscardLoadedData()
    {
        return;
    }

    public virtual void LoadFromCache(Stream stream)
    {
        // Initialize runs once, on the first load, before any bars are created.
        if (!isInitialized)
        {
            isInitialized = true;
            Initialize();
        }

        // This list must exist while bars load, since DispatcherLoadCachedCommandBarControl adds
        // to it. It is released at the end.
        this.cachedCommandBarControls = new ArrayList();

        int barsCount = StreamHelper.ReadInt(stream);
        for (int i = 0; i < barsCount; i++)
            DispatcherLoadCachedCommandBar(stream, null);

        foreach (DictionaryEntry cachedControl in this.cachedCommandBarControls)
        {
            // Attached bars are found by name among the bars this collection now holds; pairs
            // whose bar does not exist are skipped.
            ICommandBar bar = this[(string)cachedControl.Key];
            if (bar != null)
                AttachCommandBarToControl(bar, (ICommandBarControl)cachedControl.Value);
        }

        this.cachedCommandBarControls.Clear();
        this.cachedCommandBarControls = null;
    }

    public virtual void SaveToCache(Stream stream)
    {
        // Pruning and nesting must happen before writing, so that only valid root bars are counted
        // and written.
        UnloadInvalidData();
        StreamHelper.WriteInt(stream, this.cachedCommandBars.Count);
        foreach (CommandBarDefinition cachedCommandBar in this.cachedCommandBars)
            DispatcherStoreCachedCommandBarControl(stream, cachedCommandBar);

        // The definition lists and name index are released after writing, so every Add call must
        // come before SaveToCache, and it can run only once per instance.
        this.cachedCommandBars.Clear();
        this.cachedCommandBars = null;
        this.cachedInitCommandBarControls.Clear();
        this.cachedInitCommandBarControls = null;
        commandBarNameIndex.Clear();
        commandBarNameIndex = null;
    }
}
