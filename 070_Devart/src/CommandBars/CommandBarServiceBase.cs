/*
 * Keeps the application's command bars in two forms: a registration model built from AddCommandBar
 * and AddBarControl calls, and live bars rebuilt from a binary cache. SaveToCache first nests the
 * registered controls and bars into a tree with BuildHierarchy, writes that tree with
 * WriteCommandBar and WriteControl, then releases the registration data. LoadFromCache reads the
 * same layout back and has a subclass create the real bars and controls through abstract factory
 * methods. Command state is resolved through a chain of the command target, per-type popup
 * providers and the global command service, and is used both to refresh toolbar buttons and to
 * build context menus. While a popup menu is open, a Windows low-level keyboard hook intercepts
 * keys and forwards them to the menu on the UI thread.
 */
using Devart;
using Devart.Common;
using Devart.Shell;
using Devart.Shell.Common;
using DevExpress.LookAndFeel;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace CommandBars
{
	/// <summary>
	/// The inner list holds the live ICommandBar objects that the indexers, UpdateControls and
	/// popup attachment read; the abstract factories decide what the concrete bars and controls
	/// are.
	/// </summary>
	internal abstract class CommandBarServiceBase : CollectionBase, ICommandBarService, IService, ICollection, IEnumerable, IPopupService, ICacheable
	{
		protected DevExpress.XtraBars.BarManager barManager;
		/// <summary>
		/// Low-level keyboard hook; non-null only between SetupHooks and HidePopup, which disposes
		/// it.
		/// </summary>
		protected UnsafeNativeMethods.SafeHookHandle hookHandle;
		protected IntPtr moduleHandle;
		/// <summary>
		/// Kept in a field so the delegate handed to native code stays reachable while the hook is
		/// installed; a delegate referenced only by unmanaged code can be garbage collected.
		/// </summary>
		protected UnsafeNativeMethods.Hook keyboardHook;
		protected EventHandler popupCloseUpHandler;
		/// <summary>
		/// Popup currently shown, set from the static MenuShow event and cleared by HidePopup.
		/// </summary>
		protected PopupMenu activePopup;
		protected bool popupOpenedByMouse;
		private bool initialized;
		private CommandInfo noCommandsInfo;
		/// <summary>
		/// Raised while providers are queried for popup commands, so PopupMenuVisible reports true
		/// during that work even before any menu is on screen.
		/// </summary>
		private bool popupMenuVisible;
		private PopupProviderRegistry popupProviders;
		/// <summary>
		/// Top-level bar registrations; after BuildHierarchy only root bars remain here, with
		/// children nested in their parents.
		/// </summary>
		private System.Collections.ArrayList commandBarInfos;
		private System.Collections.ArrayList controlInfos;
		/// <summary>
		/// Control-to-popup-name links collected during one LoadFromCache call and resolved once
		/// all bars exist; null outside that call.
		/// </summary>
		private System.Collections.ArrayList pendingAttachments;
		/// <summary>
		/// Name-to-CommandBarInfo lookup used to find parents and popup targets; the first
		/// registration of a name wins.
		/// </summary>
		private Hashtable commandBarInfoMap;
		/// <summary>
		/// Registered names, kept after SaveToCache releases the other registration data so
		/// IsCommandBarRegistered keeps answering.
		/// </summary>
		private List<string> commandBarNames;

		public CommandBarServiceBase()
		{
			this.popupProviders = new PopupProviderRegistry();
			this.moduleHandle = IntPtr.Zero;
			this.commandBarInfos = new System.Collections.ArrayList();
			this.controlInfos = new System.Collections.ArrayList();
			this.commandBarInfoMap = new Hashtable();
			this.commandBarNames = new List<string>();
		}

		protected abstract ICommandBar CreateCommandBar(CommandBarType type, string name, string caption, ICommand command, string parentName, int position, Guid id, ICommandBar parent, bool visible);

		protected abstract ICommandBarControl CreateCommandControl(CommandBarControlType type, ICommand command, string commandBarName, int position, int width, bool beginGroup, ICommandBar commandBar);

		protected abstract void AttachCommandBarToControl(ICommandBar commandBar, ICommandBarControl control);

		/// <summary>
		/// Runs once, from the first LoadFromCache call; prepares the hook delegate, the module
		/// handle and the popup event wiring before any popup can open.
		/// </summary>
		protected virtual void Initialize()
		{
			this.keyboardHook = this.KeyboardHookProc;
			// The executing assembly's path is marshalled as a UTF-16 string for LoadLibraryW,
			// whose returned module handle is what SetWindowsHookEx needs; the native buffer is
			// freed right after.
			IntPtr location = Marshal.StringToHGlobalUni(Assembly.GetExecutingAssembly().Location);
			this.moduleHandle = UnsafeNativeMethods.LoadLibraryW(location);
			Marshal.FreeHGlobal(location);
			this.popupCloseUpHandler = this.OnPopupCloseUp;
			// MenuShow is a static event, so every popup menu shown anywhere reports to this
			// service.
			PopupMenu.MenuShow += this.OnShowPopupMenu;
		}

		public ICommandBar this[int index]
		{
			get
			{
				return (ICommandBar)base.InnerList[index];
			}
		}

		/// <summary>
		/// Linear search over the live bars by exact name; the first match wins and null means none
		/// matched.
		/// </summary>
		public ICommandBar this[string name]
		{
			get
			{
				foreach (object item in base.InnerList)
				{
					ICommandBar commandBar = (ICommandBar)item;
					if (commandBar.Name == name)
					{
						return commandBar;
					}
				}
				return null;
			}
		}

		public bool PopupMenuVisible
		{
			get
			{
				// True either while popup commands are being gathered or while the tracked popup
				// is on screen.
				return this.popupMenuVisible || this.activePopup != null && this.activePopup.Visible;
			}
			internal set
			{
				this.popupMenuVisible = value;
			}
		}

		public void ShowPopup(string name, Point location, ICommandTarget target)
		{
			// A name that resolves to a non-popup bar, or to nothing, is ignored.
			PopupCommandBar popup = this[name] as PopupCommandBar;
			if (popup != null)
			{
				popup.ShowPopup(location, target);
			}
		}

		public virtual void UpdateControls()
		{
			// Without a command service there is nothing to resolve state against, so the refresh
			// is skipped.
			if (!ServiceManager.IsServiceLoaded<ICommandService>())
			{
				return;
			}
			List<CommandBarControlBase> controls = new List<CommandBarControlBase>();
			List<ICommand> commands = new List<ICommand>();
			for (int i = base.InnerList.Count - 1; i >= 0; i--)
			{
				CommandBarBase commandBar = (CommandBarBase)base.InnerList[i];
				// Only visible toolbars and the main menu named "CRMainMenu" are refreshed; popups
				// and other menus are left alone.
				if (commandBar.Visible && (commandBar.Type == CommandBarType.Bar || (commandBar.Type == CommandBarType.MainMenu && commandBar.Name == "CRMainMenu")))
				{
					foreach (object item in this.EnumerateControls(commandBar))
					{
						CommandBarControlBase control = (CommandBarControlBase)item;
						if (control.Command != null)
						{
							control.PrepareForUpdate();
							controls.Add(control);
							// A command shared by several controls is added once per control and
							// so is updated that many times.
							commands.Add(control.Command);
						}
					}
				}
			}
			// Sorting by group, then name, puts commands of one group together so the target chain
			// below is fetched once per group rather than once per command. Example: groups B, A,
			// B sort to A, B, B and need two chain lookups.
			commands.Sort((ICommand x, ICommand y) =>
			{
				int result = string.CompareOrdinal(x.Group, y.Group);
				if (result != 0)
				{
					return result;
				}
				return string.CompareOrdinal(x.Name, y.Name);
			});
			string group = null;
			// Target chain for the current group, reused until the group changes.
			List<ICommandTargetItem> targetChain = null;
			ICommandServiceEx commandService = (ICommandServiceEx)ServiceManager.Commands;
			foreach (ICommand command in commands)
			{
				if (group != command.Group)
				{
					group = command.Group;
					targetChain = new List<ICommandTargetItem>(commandService.GetCommandTargetChain(command.Group));
				}
				commandService.UpdateCommand(command, targetChain);
			}
			// Controls are refreshed only after every command has its new state.
			foreach (CommandBarControlBase control in controls)
			{
				control.UpdateState(false);
			}
			controls.Clear();
			commands.Clear();
		}

		public void Load()
		{
		}

		public virtual void Unload()
		{
		}

		/// <summary>
		/// Each item is cast as it is yielded, so a control of another type fails during
		/// enumeration.
		/// </summary>
		protected IEnumerable IterateControls(CommandBarBase commandBar)
		{
			foreach (object control in (IEnumerable)commandBar.Controls)
			{
				yield return (CommandBarControlBase)control;
			}
		}

		/// <summary>
		/// Overridable so a subclass can change which controls UpdateControls refreshes.
		/// </summary>
		protected virtual IEnumerable EnumerateControls(CommandBarBase commandBar)
		{
			return this.IterateControls(commandBar);
		}

		/// <summary>
		/// Returns the first entry found, searching tables in the order GetActiveShortcutTables
		/// gives, so a context-specific binding hides a global one for the same command.
		/// </summary>
		internal static IShortcutTableEntry FindShortcutEntry(ICommand command)
		{
			if (command == null)
			{
				return null;
			}
			IList tables = GetActiveShortcutTables();
			for (int i = 0; i < tables.Count; i++)
			{
				IShortcutTableEntry shortcutTableEntry = ((IShortcutTable)tables[i]).FindEntry(command);
				if (shortcutTableEntry != null)
				{
					return shortcutTableEntry;
				}
			}
			return null;
		}

		/// <summary>
		/// Builds the search order: the active context's table followed by each table it inherits
		/// from, then the "Global" table. Example: context Editor inheriting from Text gives
		/// Editor, Text, Global; with no active context only Global. A missing manager or scheme
		/// gives an empty list.
		/// </summary>
		internal static IList GetActiveShortcutTables()
		{
			ArrayList tables = new ArrayList(2);
			IShortcutManager shortcuts = ServiceManager.Shortcuts;
			if (shortcuts == null)
			{
				return tables;
			}
			IShortcutScheme activeScheme = shortcuts.ActiveScheme;
			if (activeScheme == null)
			{
				return tables;
			}
			IShortcutContext activeContext = shortcuts.ActiveContext;
			if (activeContext != null)
			{
				for (IShortcutTable shortcutTable = activeScheme.ShortcutTables[activeContext.Name]; shortcutTable != null; shortcutTable = shortcutTable.InheritedTable)
				{
					tables.Add(shortcutTable);
				}
			}
			// When the active context is itself Global, its table is already in the list, so it is
			// not added a second time.
			if (activeContext == null || activeContext.Name != "Global")
			{
				IShortcutTable globalTable = activeScheme.ShortcutTables["Global"];
				if (globalTable != null)
				{
					tables.Add(globalTable);
				}
			}
			return tables;
		}

		internal bool IsBarControlActive()
		{
			// barManager must have been set by the subclass before this is called.
			return this.barManager.SelectionInfo.ActiveBarControl != null;
		}

		protected bool IsKeyPressed(int virtualKey)
		{
			// The high bit of GetAsyncKeyState's result (32768) is set while the key is down at
			// the moment of the call.
			return (UnsafeNativeMethods.GetAsyncKeyState(virtualKey) & 32768) != 0;
		}

		private void OnPopupCloseUp(object sender, EventArgs e)
		{
			this.HidePopup();
		}

		/// <summary>
		/// Installs a system-wide low-level keyboard hook (type 13, thread id 0) for the active
		/// popup, but only inside an IDE host or when dialogs are owned by a window other than the
		/// main window.
		/// </summary>
		protected virtual void SetupHooks()
		{
			if (ServiceManager.Shell.IdeType != IdeType.None || ServiceManager.Windows.DialogOwner.Handle != ServiceManager.MainWindow.Handle)
			{
				this.hookHandle = UnsafeNativeMethods.SetWindowsHookEx(13, this.keyboardHook, this.moduleHandle, 0);
			}
		}

		/// <summary>
		/// Can be called more than once; each part is skipped once cleared. CloseUp is unsubscribed
		/// before hiding so hiding does not run this method again through its own close event.
		/// </summary>
		protected internal virtual void HidePopup()
		{
			if (this.activePopup != null)
			{
				this.activePopup.CloseUp -= this.popupCloseUpHandler;
				if (this.activePopup.Visible)
				{
					this.activePopup.HidePopup();
				}
				this.activePopup = null;
			}
			if (this.hookHandle != null)
			{
				// Disposing the handle removes the keyboard hook, so keys flow normally once the
				// popup is gone.
				this.hookHandle.Dispose();
				this.hookHandle = null;
			}
		}

		/// <summary>
		/// Runs on each keyboard event while the hook is installed; code 0 means the event may be
		/// processed, other codes go straight to the next hook.
		/// </summary>
		private int KeyboardHookProc(int code, IntPtr wParam, IntPtr lParam)
		{
			if (code == 0 && this.activePopup != null)
			{
				if (this.activePopup.Visible)
				{
					// lParam points to the low-level keyboard structure: the virtual key code at
					// offset 0 and the flags at offset 8, where bit 128 marks a key release.
					int virtualKey = Marshal.ReadInt32(lParam, 0);
					int keyFlags = Marshal.ReadInt32(lParam, 8);
					bool closePopup = false;
					bool passThrough = false;
					Keys key = (Keys)virtualKey;
					bool keyDown = (keyFlags & 128) == 0;
					// Alt, Esc and F10 close the menu and are swallowed; the Windows keys and F1
					// close it but pass through; Enter and all other keys stay with the menu.
					switch (key)
					{
					case Keys.Return:
						closePopup = false;
						passThrough = false;
						break;
					case Keys.Menu:
					case Keys.Escape:
					case Keys.F10:
					case Keys.LMenu:
					case Keys.RMenu:
						closePopup = true;
						passThrough = false;
						break;
					case Keys.LWin:
					case Keys.RWin:
					case Keys.F1:
						closePopup = true;
						passThrough = true;
						break;
					}
					if (!closePopup)
					{
						// Keys the menu keeps are replayed asynchronously on the UI thread, since
						// the hook callback must return quickly.
						ServiceManager.SyncInvoke.BeginInvoke(new CommandBarServiceBase.KeyProcessor(this.ProcessPopupKey), new object[]
						{
							key,
							keyDown
						});
					}
					if (closePopup)
					{
						this.HidePopup();
					}
					// A non-zero return stops the key-down from reaching other windows; key
					// releases are always passed on.
					if (!passThrough && keyDown)
					{
						return -1;
					}
				}
				else
				{
					// The tracked popup is no longer shown, so its state and the hook are dropped.
					this.HidePopup();
				}
			}
			// When HidePopup has just cleared the handle, a zero handle is passed instead.
			return UnsafeNativeMethods.CallNextHookEx(this.hookHandle ?? UnsafeNativeMethods.SafeHookHandle.Zero, code, wParam, lParam);
		}

		/// <summary>
		/// Runs later than the hook, so the popup may have closed meanwhile; the check avoids
		/// acting on a menu that is gone.
		/// </summary>
		private void ProcessPopupKey(Keys key, bool down)
		{
			if (this.activePopup != null && this.activePopup.Visible)
			{
				KeyEventArgs keyEventArgs = new KeyEventArgs(key);
				if (down)
				{
					this.activePopup.Manager.SelectionInfo.ActiveBarControl.ProcessKeyDown(keyEventArgs);
					return;
				}
				this.activePopup.Manager.SelectionInfo.ActiveBarControl.ProcessKeyUp(keyEventArgs);
			}
		}

		protected virtual void OnShowPopupMenu(object sender, EventArgs e)
		{
			if (sender is PopupMenu)
			{
				// Mouse button state (virtual keys 1 and 2, the left and right buttons) is sampled
				// at show time to record that a click opened the menu.
				if (this.IsKeyPressed(2) || this.IsKeyPressed(1))
				{
					this.popupOpenedByMouse = true;
				}
				this.activePopup = (PopupMenu)sender;
				this.activePopup.CloseUp += this.popupCloseUpHandler;
				// A hook is installed per shown popup and removed again in HidePopup.
				this.SetupHooks();
			}
		}

		public IPopupProvider GetPopupProvider(Type type)
		{
			return this.popupProviders.Find(type);
		}

		public void RegisterPopupProvider(Type type, IPopupProvider provider)
		{
			this.popupProviders.Register(type, provider);
		}

		public void ShowPopup(Point location, ICollection objects, ICommandTarget target)
		{
			// Each call builds a new popup bar with an empty id on the current bar manager for the
			// given objects.
			new PopupCommandBar(this.barManager, null, Guid.Empty).ShowObjectPopup(location, objects, target);
		}

		/// <summary>
		/// Tries handlers in order until one reports Supported: the target for the whole selection,
		/// the global command service when there are no objects, one popup provider per distinct
		/// object type for a multi-object selection, then each object alone through the target and
		/// that object's provider. The status returned is the last one obtained.
		/// </summary>
		public CommandStatus InvokeCommand(ICommand command, ICollection objects, ICommandTarget target)
		{
			CommandStatus commandStatus = CommandStatus.SupportedDisabled;
			if (target != null)
			{
				commandStatus = target.UpdateCommand(command, objects);
				if (commandStatus == CommandStatus.Supported && command.Enabled)
				{
					commandStatus = target.InvokeCommand(command, objects);
				}
			}
			// Skipped whenever the target reported Supported, including when the command stayed
			// disabled and was not invoked.
			if (commandStatus != CommandStatus.Supported)
			{
				if (objects == null)
				{
					((ICommandTarget)ServiceManager.Commands).InvokeCommand(command, null);
				}
				else
				{
					// A single object skips the per-type pass and goes straight to per-object
					// handling.
					if (objects.Count > 1)
					{
						IList<Type> types = new List<Type>(objects.Count);
						foreach (object item in objects)
						{
							Type type = item.GetType();
							// Duplicate types are collapsed so each provider sees the selection
							// once. Example: objects of types A, A, B query the providers for A
							// and B.
							if (!types.Contains(type))
							{
								types.Add(type);
							}
						}
						foreach (Type type in types)
						{
							IPopupProvider popupProvider = this.popupProviders.Find(type);
							if (popupProvider != null)
							{
								// Set during the provider's update so code it calls sees
								// PopupMenuVisible as true.
								this.popupMenuVisible = true;
								try
								{
									commandStatus = popupProvider.UpdateCommand(command, objects);
								}
								finally
								{
									this.popupMenuVisible = false;
								}
								if (commandStatus == CommandStatus.Supported && command.Enabled)
								{
									commandStatus = popupProvider.InvokeCommand(command, objects);
									// The first provider that reports Supported with the command
									// enabled invokes it and ends the search.
									break;
								}
							}
						}
					}
					if (commandStatus != CommandStatus.Supported)
					{
						CommandStatus initialStatus = commandStatus;
						foreach (object item in objects)
						{
							// Each object starts from the status left by the earlier passes, not
							// from the previous object's result.
							commandStatus = initialStatus;
							if (target != null)
							{
								commandStatus = target.InvokeCommand(command, item);
							}
							if (commandStatus != CommandStatus.Supported)
							{
								IPopupProvider itemProvider = this.GetPopupProvider(item.GetType());
								if (itemProvider != null)
								{
									commandStatus = itemProvider.InvokeCommand(command, item);
								}
							}
						}
					}
				}
			}
			return commandStatus;
		}

		public CommandStatus UpdateCommand(ICommand command, ICollection objects, ICommandTarget target)
		{
			// Starts as SupportedDisabled; the visibility result of UpdateCommandState is dropped
			// here.
			CommandStatus commandStatus = CommandStatus.SupportedDisabled;
			this.UpdateCommandState(command, objects, target, ref commandStatus);
			return commandStatus;
		}

		/// <summary>
		/// Gathers commands from the target (when it is also a popup provider) and from each
		/// object's provider, drops those resolved as hidden, and substitutes the NoCommands
		/// placeholder for an empty result. objects must not be null.
		/// </summary>
		public IList<CommandInfo> GetPopupCommands(ICommand command, ICollection objects, ICommandTarget target)
		{
			Guard.ArgumentNotNull(objects, "objects");
			this.popupMenuVisible = true;
			try
			{
				IList<CommandInfo> list = this.CollectPopupCommands(command, objects, target);
				this.RemoveHiddenCommands(list, objects, target);
				if (list.Count == 0)
				{
					this.AddNoCommandsItem(list);
				}
				return list;
			}
			finally
			{
				this.popupMenuVisible = false;
			}
		}

		private IList<CommandInfo> CollectPopupCommands(ICommand command, ICollection objects, ICommandTarget target)
		{
			IList<CommandInfo> list = new List<CommandInfo>();
			// The target contributes commands for the whole selection first, so its entries come
			// before per-object ones.
			this.AddProviderCommands(command, objects, target as IPopupProvider, list);
			foreach (object item in objects)
			{
				this.AddProviderCommands(command, item, this.GetPopupProvider(item.GetType()), list);
			}
			return list;
		}

		private void AddNoCommandsItem(IList<CommandInfo> list)
		{
			// The placeholder is looked up lazily and cached; if no NoCommands command exists the
			// list stays empty.
			if (this.noCommandsInfo.Command == null)
			{
				ICommand command = ServiceManager.Commands.FindCommand("NoCommands", "Standard");
				this.noCommandsInfo = new CommandInfo(command, 0, CommandBarControlType.Button);
			}
			if (this.noCommandsInfo.Command != null)
			{
				list.Add(this.noCommandsInfo);
			}
		}

		private void RemoveHiddenCommands(IList<CommandInfo> list, ICollection objects, ICommandTarget target)
		{
			for (int i = 0; i < list.Count; i++)
			{
				CommandStatus commandStatus = CommandStatus.SupportedDisabled;
				if (!this.UpdateCommandState(list[i].Command, objects, target, ref commandStatus))
				{
					// The index steps back so the element that shifts into this slot is checked
					// next.
					list.RemoveAt(i--);
				}
			}
		}

		/// <summary>
		/// Appends the provider's commands, skipping any whose command is already listed. Each
		/// entry is appended, then searched for from the start; a match before the last slot means
		/// a duplicate, and the new copy is removed. Example: list [X], provider gives X and Y: X
		/// is found at index 0 of 2 and removed, Y is found only at its own slot and kept.
		/// </summary>
		private void AddProviderCommands(ICommand command, object item, IPopupProvider provider, IList<CommandInfo> list)
		{
			if (provider == null)
			{
				return;
			}
			IList<CommandInfo> popupCommands = provider.GetPopupCommands(item, command);
			if (popupCommands != null)
			{
				for (int i = 0; i < popupCommands.Count; i++)
				{
					CommandInfo commandInfo = popupCommands[i];
					list.Add(commandInfo);
					int index;
					for (index = 0; index < list.Count; index++)
					{
						if (object.Equals(list[index].Command, commandInfo.Command))
						{
							break;
						}
					}
					if (index < list.Count - 1)
					{
						list.RemoveAt(list.Count - 1);
					}
				}
			}
		}

		/// <summary>
		/// Resets the command, then asks handlers in the same order as InvokeCommand; status
		/// receives the last answer. Returns false when the command should be hidden: a handler
		/// supports it but leaves it invisible, or in the per-object pass any object is unsupported
		/// or invisible. Otherwise, including the no-object case, returns true.
		/// </summary>
		private bool UpdateCommandState(ICommand command, ICollection objects, ICommandTarget target, ref CommandStatus status)
		{
			// Defaults before any handler runs: enabled unless DisableIfNoHandler, visible unless
			// HideIfNoHandler, so a command no handler touches keeps these values.
			command.Enabled = ((command.Behaviour & CommandBehaviour.DisableIfNoHandler) == CommandBehaviour.Default);
			command.Visible = ((command.Behaviour & CommandBehaviour.HideIfNoHandler) == CommandBehaviour.Default);
			// PreserveText commands get their default text and tooltip back, undoing changes a
			// handler made in an earlier update.
			if ((command.Behaviour & CommandBehaviour.PreserveText) != CommandBehaviour.Default)
			{
				ICommandEx commandEx = (ICommandEx)command;
				command.Text = commandEx.DefaultText;
				command.ToolTip = commandEx.DefaultToolTip;
			}
			if (target != null)
			{
				status = target.UpdateCommand(command, objects);
				if (status == CommandStatus.Supported && !command.Visible)
				{
					return false;
				}
			}
			if (status != CommandStatus.Supported)
			{
				if (objects == null)
				{
					((ICommandTarget)ServiceManager.Commands).UpdateCommand(command, null);
				}
				else
				{
					if (objects.Count > 1)
					{
						IList<Type> types = new List<Type>(objects.Count);
						foreach (object item in objects)
						{
							Type type = item.GetType();
							if (!types.Contains(type))
							{
								types.Add(type);
							}
						}
						foreach (Type type in types)
						{
							// Unlike InvokeCommand this pass does not stop at a Supported
							// provider; each distinct type's provider is asked and the last answer
							// stands.
							IPopupProvider popupProvider = this.GetPopupProvider(type);
							if (popupProvider != null)
							{
								status = popupProvider.UpdateCommand(command, objects);
								if (status == CommandStatus.Supported && !command.Visible)
								{
									return false;
								}
							}
						}
					}
					if (status != CommandStatus.Supported)
					{
						CommandStatus initialStatus = status;
						foreach (object item in objects)
						{
							status = initialStatus;
							if (target != null)
							{
								status = target.UpdateCommand(command, item);
							}
							if (status != CommandStatus.Supported)
							{
								IPopupProvider itemProvider = this.GetPopupProvider(item.GetType());
								if (itemProvider != null)
								{
									status = itemProvider.UpdateCommand(command, item);
								}
							}
							// Every object must support the command and keep it visible; one
							// failing object hides it for the whole selection.
							if (status != CommandStatus.Supported || !command.Visible)
							{
								return false;
							}
						}
					}
				}
			}
			return true;
		}

		internal bool IsCommandBarRegistered(string name)
		{
			// Covers every name passed to AddCommandBar, including bars later dropped by
			// BuildHierarchy.
			return this.commandBarNames.Contains(name);
		}

		internal static DevExpress.XtraBars.BarManager GetBarManager(object provider)
		{
			Guard.ArgumentNotNull(provider, "provider");
			// The provider must implement IBarManagerProvider or the cast throws; a null provider
			// or null bar manager fails the guard.
			return Guard.ArgumentNotNull(((IBarManagerProvider)provider).BarManager, "BarManager");
		}

		/// <summary>
		/// Turns the flat registrations into a tree: valid controls are attached to their parent
		/// bar, nested bars to their parent, and only root bars stay in commandBarInfos. Controls
		/// go first so they are already inside their bars when those bars are nested.
		/// </summary>
		private void BuildHierarchy()
		{
			for (int i = 0; i < this.controlInfos.Count; i++)
			{
				bool remove = false;
				CommandBarControlInfo controlInfo = (CommandBarControlInfo)this.controlInfos[i];
				// A control whose command is not registered is dropped.
				if (!remove && ServiceManager.Commands.FindCommand(controlInfo.CommandName, controlInfo.CommandGroup) == null)
				{
					remove = true;
				}
				if (!remove && !string.IsNullOrEmpty(controlInfo.PopupName))
				{
					CommandBarInfo popupInfo = this.commandBarInfoMap[controlInfo.PopupName] as CommandBarInfo;
					// A popup link is allowed only on combo box, button combo box and progress bar
					// controls, and only when the named bar exists and is a Popup or SubPopup.
					if ((controlInfo.Type != CommandBarControlType.ComboBox && controlInfo.Type != CommandBarControlType.ButtonComboBox && controlInfo.Type != CommandBarControlType.ProgressBar) || popupInfo == null || (popupInfo.Type != CommandBarType.Popup && popupInfo.Type != CommandBarType.SubPopup))
					{
						remove = true;
					}
				}
				if (!remove)
				{
					CommandBarInfo parentInfo = this.commandBarInfoMap[controlInfo.ParentName] as CommandBarInfo;
					// The parent bar must be registered, and combo boxes may only sit on a Bar.
					if (parentInfo == null || ((controlInfo.Type == CommandBarControlType.ComboBox || controlInfo.Type == CommandBarControlType.ButtonComboBox) && parentInfo.Type != CommandBarType.Bar))
					{
						remove = true;
					}
					else
					{
						parentInfo.AddItem(controlInfo);
					}
				}
				if (remove)
				{
					this.controlInfos.RemoveAt(i--);
				}
			}
			for (int j = 0; j < this.commandBarInfos.Count; j++)
			{
				bool remove = false;
				CommandBarInfo barInfo = (CommandBarInfo)this.commandBarInfos[j];
				// Naming a command is optional for a bar; a bar that names one which cannot be
				// found is dropped.
				if (!remove && (!string.IsNullOrEmpty(barInfo.CommandName) || !string.IsNullOrEmpty(barInfo.CommandGroup)) && ServiceManager.Commands.FindCommand(barInfo.CommandName, barInfo.CommandGroup) == null)
				{
					remove = true;
				}
				if (!remove)
				{
					CommandBarInfo parentInfo = (barInfo.ParentName == null) ? null : (this.commandBarInfoMap[barInfo.ParentName] as CommandBarInfo);
					// Popups with a parent name are dropped, so Popup and SubPopup bars stay
					// top-level and are reached only through control popup links.
					if ((barInfo.Type == CommandBarType.Popup || barInfo.Type == CommandBarType.SubPopup) && !string.IsNullOrEmpty(barInfo.ParentName))
					{
						remove = true;
					}
					else if (barInfo.Type == CommandBarType.MainMenu && parentInfo != null && parentInfo.Type == CommandBarType.Bar)
					{
						// A main menu cannot nest under a Bar.
						remove = true;
					}
					else if (parentInfo != null)
					{
						parentInfo.AddItem(barInfo);
						// A nested bar leaves the root list because it is written through its
						// parent.
						remove = true;
					}
				}
				if (remove)
				{
					this.commandBarInfos.RemoveAt(j--);
				}
			}
		}

		/// <summary>
		/// Writes one bar and, recursively, its items. Layout: type byte, flags byte, name,
		/// caption, command name and group (flag 1), parent name, position int (flag 2), id guid
		/// (flag 8), item count as a short, then per item a bool (true for a bar) followed by that
		/// item. Flag 4 carries visibility and has no field of its own.
		/// </summary>
		private void WriteCommandBar(Stream stream, CommandBarInfo barInfo)
		{
			byte flags = 0;
			// Example: a visible Bar gets flags 2|4 = 6; a hidden MainMenu with a command gets 1|2
			// = 3; a Popup with an empty id gets 0.
			switch (barInfo.Type)
			{
			case CommandBarType.SubPopup:
				if (!string.IsNullOrEmpty(barInfo.CommandName))
				{
					flags |= 1;
				}
				break;
			case CommandBarType.Popup:
				if (barInfo.Id != Guid.Empty)
				{
					flags |= 8;
				}
				break;
			case CommandBarType.MainMenu:
				flags |= 2;
				if (!string.IsNullOrEmpty(barInfo.CommandName))
				{
					flags |= 1;
				}
				if (barInfo.Visible)
				{
					flags |= 4;
				}
				break;
			case CommandBarType.Bar:
				flags |= 2;
				if (barInfo.Visible)
				{
					flags |= 4;
				}
				break;
			}
			StreamHelper.WriteByte(stream, (byte)barInfo.Type);
			StreamHelper.WriteByte(stream, flags);
			StreamHelper.WriteString(stream, barInfo.Name);
			StreamHelper.WriteString(stream, barInfo.Caption);
			// Field order here must match ReadCommandBar exactly, since the reader has no tags and
			// relies on the flags to know which fields follow.
			if ((flags & 1) != 0)
			{
				StreamHelper.WriteString(stream, barInfo.CommandName);
				StreamHelper.WriteString(stream, barInfo.CommandGroup);
			}
			StreamHelper.WriteString(stream, barInfo.ParentName);
			if ((flags & 2) != 0)
			{
				StreamHelper.WriteInt(stream, barInfo.Position);
			}
			if ((flags & 8) != 0)
			{
				StreamHelper.WriteGuid(stream, barInfo.Id);
			}
			// ReadCommandBar reads this count back to know how many tagged items follow.
			StreamHelper.WriteShort(stream, barInfo.Items.Count);
			foreach (object item in barInfo.Items)
			{
				if (item is CommandBarInfo)
				{
					StreamHelper.WriteBool(stream, true);
					this.WriteCommandBar(stream, (CommandBarInfo)item);
				}
				else
				{
					StreamHelper.WriteBool(stream, false);
					this.WriteControl(stream, (CommandBarControlInfo)item);
				}
			}
		}

		/// <summary>
		/// Control layout: type byte, flags byte, command name, group, position, optional popup
		/// name (flag 1), optional short width (flag 2). Flag 4 means begin-group. Progress
		/// controls never store a width or group start, and buttons never store a width.
		/// </summary>
		private void WriteControl(Stream stream, CommandBarControlInfo controlInfo)
		{
			// Example: a ButtonComboBox with a popup name that begins a group gets 1|2|4 = 7; a
			// plain Button gets 0.
			byte flags = 0;
			switch (controlInfo.Type)
			{
			case CommandBarControlType.Button:
				if (controlInfo.BeginGroup)
				{
					flags |= 4;
				}
				break;
			case CommandBarControlType.ComboBox:
			case CommandBarControlType.ButtonComboBox:
			case CommandBarControlType.ProgressBar:
				if (!string.IsNullOrEmpty(controlInfo.PopupName))
				{
					flags |= 1;
				}
				if (controlInfo.Type != CommandBarControlType.ProgressBar)
				{
					flags |= 2;
					if (controlInfo.BeginGroup)
					{
						flags |= 4;
					}
				}
				break;
			default:
				flags |= 2;
				if (controlInfo.BeginGroup)
				{
					flags |= 4;
				}
				break;
			}
			StreamHelper.WriteByte(stream, (byte)controlInfo.Type);
			StreamHelper.WriteByte(stream, flags);
			StreamHelper.WriteString(stream, controlInfo.CommandName);
			StreamHelper.WriteString(stream, controlInfo.CommandGroup);
			// Position is always written for controls, unlike for bars.
			StreamHelper.WriteInt(stream, controlInfo.Position);
			if ((flags & 1) != 0)
			{
				StreamHelper.WriteString(stream, controlInfo.PopupName);
			}
			if ((flags & 2) != 0)
			{
				StreamHelper.WriteShort(stream, controlInfo.Width);
			}
		}

		/// <summary>
		/// Mirrors WriteCommandBar; absent fields become null, position -1, visible false and an
		/// empty id. The bar is created before its items are read, so each child receives it as
		/// parent.
		/// </summary>
		private void ReadCommandBar(Stream stream, ICommandBar parent)
		{
			CommandBarType type = (CommandBarType)StreamHelper.ReadByte(stream);
			byte flags = StreamHelper.ReadByte(stream);
			string name = StreamHelper.ReadString(stream);
			string caption = StreamHelper.ReadString(stream);
			string commandName = ((flags & 1) != 0) ? StreamHelper.ReadString(stream) : null;
			string commandGroup = ((flags & 1) != 0) ? StreamHelper.ReadString(stream) : null;
			string parentName = StreamHelper.ReadString(stream);
			int position = ((flags & 2) != 0) ? StreamHelper.ReadInt(stream) : -1;
			bool visible = (flags & 4) > 0;
			Guid id = ((flags & 8) != 0) ? StreamHelper.ReadGuid(stream) : Guid.Empty;
			// When no command name was stored both arguments are null.
			ICommand command = ServiceManager.Commands.FindCommand(commandName, commandGroup);
			ICommandBar commandBar = this.CreateCommandBar(type, name, caption, command, parentName, position, id, parent, visible);
			int count = StreamHelper.ReadShort(stream);
			for (int i = 0; i < count; i++)
			{
				if (StreamHelper.ReadBool(stream))
				{
					this.ReadCommandBar(stream, commandBar);
				}
				else
				{
					this.ReadControl(stream, commandBar);
				}
			}
		}

		/// <summary>
		/// Mirrors WriteControl field for field.
		/// </summary>
		private void ReadControl(Stream stream, ICommandBar commandBar)
		{
			CommandBarControlType type = (CommandBarControlType)StreamHelper.ReadByte(stream);
			byte flags = StreamHelper.ReadByte(stream);
			string commandName = StreamHelper.ReadString(stream);
			string commandGroup = StreamHelper.ReadString(stream);
			int position = StreamHelper.ReadInt(stream);
			string popupName = ((flags & 1) != 0) ? StreamHelper.ReadString(stream) : null;
			// Width is 0 when not stored, for buttons and progress bars.
			int width = ((flags & 2) != 0) ? StreamHelper.ReadShort(stream) : 0;
			bool beginGroup = (flags & 4) > 0;
			// The fields are read even when there is no bar, which keeps the stream aligned for
			// the next item.
			if (commandBar != null)
			{
				ICommand command = ServiceManager.Commands.FindCommand(commandName, commandGroup);
				ICommandBarControl commandBarControl = this.CreateCommandControl(type, command, commandBar.Name, position, width, beginGroup, commandBar);
				if (commandBarControl != null && !string.IsNullOrEmpty(popupName))
				{
					// The popup may be stored later in the stream, so the link is recorded and
					// resolved after all bars are read.
					this.pendingAttachments.Add(new DictionaryEntry(popupName, commandBarControl));
				}
			}
		}

		public void AddCommandBar(CommandBarType type, string name, string caption, string parentName, int position, bool visible, string commandName, string commandGroup, Guid id)
		{
			// A name that is already registered is ignored, so the first registration wins.
			if (this.commandBarInfoMap[name] != null)
			{
				return;
			}
			CommandBarInfo value = new CommandBarInfo(type, name, caption, commandName, commandGroup, parentName, position, visible, id);
			this.commandBarInfos.Add(value);
			this.commandBarInfoMap[name] = value;
			this.commandBarNames.Add(name);
		}

		public void AddBarControl(CommandBarControlType type, string commandName, string commandGroup, string parentName, int position, string popupName)
		{
			// Default width 100 and no group start.
			this.controlInfos.Add(new CommandBarControlInfo(type, commandName, commandGroup, parentName, position, popupName, 100, false));
		}

		public void AddBarControl(CommandBarControlType type, string commandName, string commandGroup, string parentName, int position, CommandBarItemFlags flags)
		{
			// Starts a group only when flags is exactly BeginGroup.
			this.controlInfos.Add(new CommandBarControlInfo(type, commandName, commandGroup, parentName, position, null, 100, flags == CommandBarItemFlags.BeginGroup));
		}

		public void AddBarComboBox(CommandBarControlType type, string commandName, string commandGroup, string parentName, int position, int width, bool beginGroup)
		{
			this.controlInfos.Add(new CommandBarControlInfo(type, commandName, commandGroup, parentName, position, null, width, beginGroup));
		}

		public virtual void DiscardLoadedData()
		{
		}

		/// <summary>
		/// Reads, in order, the root bar count, each root bar tree and the popup provider data,
		/// matching SaveToCache. Initialize runs on the first call only.
		/// </summary>
		public virtual void LoadFromCache(Stream stream)
		{
			if (!this.initialized)
			{
				this.initialized = true;
				this.Initialize();
			}
			// Fresh list per load; ReadControl adds to it only while this method runs.
			this.pendingAttachments = new System.Collections.ArrayList();
			int count = StreamHelper.ReadInt(stream);
			for (int i = 0; i < count; i++)
			{
				this.ReadCommandBar(stream, null);
			}
			foreach (object item in this.pendingAttachments)
			{
				DictionaryEntry dictionaryEntry = (DictionaryEntry)item;
				// Looks up the named bar among the live bars; a name matching none leaves the
				// control without a popup.
				ICommandBar commandBar = this[(string)dictionaryEntry.Key];
				if (commandBar != null)
				{
					this.AttachCommandBarToControl(commandBar, (ICommandBarControl)dictionaryEntry.Value);
				}
			}
			this.pendingAttachments.Clear();
			this.pendingAttachments = null;
			// SaveToCache sets the registry to null, so it is recreated before loading.
			if (this.popupProviders == null)
			{
				this.popupProviders = new PopupProviderRegistry();
			}
			this.popupProviders.Load(stream);
		}

		/// <summary>
		/// Writes the cache and then discards the registration data, so every AddCommandBar and
		/// AddBar call must come before it; afterwards only IsCommandBarRegistered still reflects
		/// them.
		/// </summary>
		public virtual void SaveToCache(Stream stream)
		{
			this.BuildHierarchy();
			StreamHelper.WriteInt(stream, this.commandBarInfos.Count);
			foreach (object item in this.commandBarInfos)
			{
				CommandBarInfo barInfo = (CommandBarInfo)item;
				this.WriteCommandBar(stream, barInfo);
			}
			// Provider data follows the bars, matching the order LoadFromCache reads.
			this.popupProviders.Save(stream);
			this.popupProviders.Clear();
			this.popupProviders = null;
			this.commandBarInfos.Clear();
			this.commandBarInfos = null;
			this.controlInfos.Clear();
			this.controlInfos = null;
			this.commandBarInfoMap.Clear();
			this.commandBarInfoMap = null;
		}

		/// <summary>
		/// Signature for queuing ProcessPopupKey through SyncInvoke.BeginInvoke with the key and
		/// its down state.
		/// </summary>
		protected delegate void KeyProcessor(System.Windows.Forms.Keys key, bool down);
	}
}
