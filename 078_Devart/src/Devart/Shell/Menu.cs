/*
 * Wraps DevExpress XtraBars menus behind the shell's command-bar interfaces. A base bar keeps its
 * controls sorted by Position and mirrors them as item links in a native menu. The subclasses back
 * that native menu with a submenu of a parent bar, a context popup menu, or a popup holding one
 * list. Native links are created lazily, once the native item exists or the menu is about to open,
 * and openings refresh command states and shortcuts. Clicks go through OnItemClicked, which runs
 * the control's command through the command service and then refreshes that control.
 */
using System;
using Devart.Controls;

namespace Devart.Shell
{
	/// <summary>
	/// Keeps controls in ascending Position order; the null-returning indexer lets callers read
	/// neighbours at index - 1 and index + 1 without bounds checks.
	/// </summary>
	internal class CommandBarControlCollection : System.Collections.CollectionBase, ICommandBarControlCollection
	{
		public CommandBarControlCollection()
		{
		}

		public ICommandBarControl this[int index]
		{
			get
			{
				// Out-of-range indexes, including -1, return null instead of throwing.
				if (index < 0 || index >= List.Count)
					return null;
				else
					return (ICommandBarControl)List[index];
			}
		}

		internal void Add(ICommandBarControl control)
		{
			int i = 0;
			// Skips every existing control with an equal or lower Position, so ties keep insertion
			// order. Example: with positions 100, 200, 200, a new 200 goes to index 3 and a new
			// 150 to index 1.
			while (i < List.Count && control.Position >= this[i].Position)
				i++;

			List.Insert(i, control);
		}

		internal void Remove(ICommandBarControl control)
		{
			List.Remove(control);
		}

		internal int IndexOf(ICommandBarControl control)
		{
			return List.IndexOf(control);
		}
	}

	internal abstract class CommandBarBase : IInternalCommandBar
	{
		/// <summary>
		/// Positions are grouped by hundreds: neighbours whose Position / 100 differ get a group
		/// break between them, so 105 and 210 (1 vs 2) are split while 105 and 190 are not.
		/// </summary>
		protected const int ItemsPerGroup = 100;

		protected string name;
		protected string displayName;
		protected Guid uniqueId = Guid.Empty;
		protected CommandBarType type;
		protected Visibility visibility;
		protected CommandBarControlCollection controls = new CommandBarControlCollection();

		protected DevExpress.XtraBars.BarManager barManager;
		/// <summary>
		/// Native menu object; it stays null until CreateNativeItem or a subclass constructor sets
		/// it, and the base Created checks exactly that.
		/// </summary>
		protected object nativeItem;
		
		public CommandBarBase(DevExpress.XtraBars.BarManager barManager, CommandBarType type, string name, string displayName, Guid id)
		{
			this.barManager = barManager;
			this.type = type;
			this.name = name;
			this.displayName = displayName;
			this.uniqueId = id;
		}

		protected virtual bool Created
		{
			get { return nativeItem != null; }
		}
		
		protected virtual void CreateNativeItem()
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Adds the native link for one control only when the bar is created and the control is
		/// not; earlier calls do nothing, and CreateControls catches up later. Neighbours come from
		/// the sorted collection and are null at either end.
		/// </summary>
		protected virtual void CreateControlItem(IInternalBarControl control)
		{
			if (Created && !control.IsCreated)
			{
				int index = controls.IndexOf(control);
				IInternalBarControl prevControl = (IInternalBarControl)controls[index - 1];
				IInternalBarControl nextControl = (IInternalBarControl)controls[index + 1];

				// A null prevControl means the control is first in the list, so its link goes to
				// index 0.
				int insertIndex = GetInsertIndex(control, prevControl);

				InsertItemLink(control, insertIndex);

				UpdateControlGroup(control, prevControl, nextControl);						

				control.UpdateState(true);
			}
		}
		
		protected virtual void InsertItemLink(IInternalBarControl control, int insertIndex)
		{			
			control.BarItemLink = BarItemLinks.Insert(insertIndex, control.BarItem);
		}
		
		/// <summary>
		/// Removes each control's native link but keeps the controls themselves in the collection.
		/// </summary>
		protected virtual void ClearLinks()
		{
			for (int i = controls.Count - 1; i >= 0; i--)
				RemoveControlLink((IInternalBarControl)controls[i]);
		}

		/// <summary>
		/// A control is attached either through a live link or through persisted link info;
		/// whichever is set is removed from the bar and cleared on the control.
		/// </summary>
		protected virtual void RemoveControlLink(IInternalBarControl control)
		{
			if (control.BarItemLink != null)
			{
				BarItemLinks.Remove(control.BarItemLink);
				control.BarItemLink = null;
			}
			else if (control.LinkPersistInfo != null)
			{
				LinksPersistInfo.Remove(control.LinkPersistInfo);
				control.LinkPersistInfo = null;
			}
		}

		public virtual string Name
		{
			get { return name; }
		}

		public virtual string DisplayName
		{
			get { return displayName; }
		}

		public virtual Guid Id
		{
			get { return uniqueId; }
		}
		
		public virtual string ParentName
		{
			get { return null; }
		}
		
		public virtual CommandBarType Type
		{
			get { return type; }
		}

		public virtual Visibility Visibility
		{
			get { return visibility; }
			set { visibility = value; }
		}

		public virtual ICommandBarControlCollection Controls
		{
			get { return controls; }
		}
		
		/// <summary>
		/// Builds the control through the subclass, files it by Position, and creates its native
		/// link if the bar is already created. It then notifies the command. When the subclass
		/// yields no control, nothing is added and null is returned.
		/// </summary>
		public virtual ICommandBarControl AddControl(ICommand command, CommandBarControlType type, int position)
		{
			IInternalBarControl control = CreateBarControl(command, type, position);
			if (control != null)
			{
				controls.Add(control);
				CreateControlItem(control);
				if (command != null)
					((Command)command).OnControlAdded(control);
			}
			return control;
		}

		protected abstract IInternalBarControl CreateBarControl(ICommand command, CommandBarControlType type, int position);

		public virtual void RemoveControl(ICommandBarControl control)
		{
			if (control == null)
				throw new ArgumentException("Control cannot be null.");
			else if (control.ParentBar != this)
				throw new ArgumentException("Specified control does not belong to the current command bar.");
			
			IInternalBarControl internalControl = (IInternalBarControl)control;			
			RemoveControlLink(internalControl);
			// The index is taken before removal, so afterwards controls[index] is the former next
			// control and index - 1 / index + 1 are its new neighbours. Their group breaks are
			// recomputed; if the removed control was last, controls[index] is null and
			// UpdateControlGroup returns at once.
			int index = controls.IndexOf(control);
			controls.Remove(control);
			if (control.Command != null)
				((Command)control.Command).OnControlRemoved(control);
			
			UpdateControlGroup(
				(IInternalBarControl)controls[index],
				(IInternalBarControl)controls[index - 1],
				(IInternalBarControl)controls[index + 1]);
		}

		/// <summary>
		/// Hides the bar and tells each command its control is gone. It then drops native links and
		/// controls, and unregisters the bar from ServiceManager.CommandBars when it is listed
		/// there.
		/// </summary>
		public virtual void Delete()
		{
			Visible = false;
			
			foreach(ICommandBarControl control in controls)
			{
				if (control.Command != null)
					((Command)control.Command).OnControlRemoved(control);
			}
			
			ClearLinks();
			
			controls.Clear();

			System.Collections.IList collection = (System.Collections.IList)ServiceManager.CommandBars;
			if (collection.Contains(this))
				collection.Remove(this);
		}

		public abstract bool Visible { get; set; }

		public virtual void ShowPopup(System.Drawing.Point position, ICommandTarget priorCommandTarget)
		{
			throw new NotImplementedException();
		}

		protected void OnPopup()
		{
			if (Popup != null)
				Popup(this, EventArgs.Empty);
		}
		
		public event EventHandler Popup;

		public virtual DevExpress.XtraBars.BarManager BarManager
		{
			get { return barManager; }
		}

		public virtual DevExpress.XtraBars.LinksInfo LinksPersistInfo
		{
			get { return null; }
		}

		public virtual DevExpress.XtraBars.BarItemLinkCollection BarItemLinks
		{
			get { return null; }
		}

		/// <summary>
		/// Creates the native item on first access; the base CreateNativeItem throws, so a subclass
		/// that leaves nativeItem null has to override it.
		/// </summary>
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
		/// Can be called repeatedly: CreateControlItem skips controls that already have a native
		/// link and does nothing while the bar is not Created.
		/// </summary>
		public virtual void CreateControls()
		{
			for (int i = 0; i < controls.Count; i++)
				CreateControlItem((IInternalBarControl)controls[i]);
		}

		public virtual void UpdateControls()
		{
			// Controls without a native link are skipped by InternalUpdateControl.
			for (int i = controls.Count - 1; i >= 0; i--)
				InternalUpdateControl(controls[i] as IInternalBarControl);
		}

		/// <summary>
		/// Returns how many native links sit before the new control's slot; the new control is not
		/// created yet, so it is never counted. Example: created 100, new 150, created 200 with
		/// prev = 100 gives 1, placing the link between them.
		/// </summary>
		private int GetInsertIndex(IInternalBarControl control, IInternalBarControl prevControl)
		{			
			int insertIndex = 0;
			if (prevControl != null)
			{
				for (int i = 0; i < controls.Count; i++)
				{
					IInternalBarControl internalControl = (IInternalBarControl)controls[i];
					if (internalControl.IsCreated)
					{
						// Stops at the first created control after this Position, so the new
						// link goes in front of it.
						if (internalControl.Position > control.Position && internalControl != prevControl)
							break;
				
						insertIndex++;
					}
				}
			}
			return insertIndex;
		}

		protected void UpdateControlGroup(IInternalBarControl control, IInternalBarControl prevControl, IInternalBarControl nextControl)
		{
			if (control == null)
				return;

			// The first control never begins a group; any other control does when its hundred
			// differs from the previous one. The next control's flag is recomputed too, because
			// inserting or removing a control changes what precedes it.
			control.SetBeginGroup(prevControl != null && control.Position / ItemsPerGroup != prevControl.Position / ItemsPerGroup);
			
			if (nextControl != null)
				nextControl.SetBeginGroup(control.Position / ItemsPerGroup != nextControl.Position / ItemsPerGroup);
		}

		protected void InternalUpdateControl(IInternalBarControl control)
		{
			if (control == null || !control.IsCreated)
				return;
			
			UpdateCommand(control);
			
			control.UpdateState(false);
		}

		/// <summary>
		/// A control without a command reports NotSupported and is not prepared; otherwise the
		/// control is prepared and the shared command service decides the status.
		/// </summary>
		public virtual CommandStatus UpdateCommand(ICommandBarControl control)
		{
			if (control.Command == null)
				return CommandStatus.NotSupported;

			((IInternalBarControl)control).PrepareForUpdate();

			return ServiceManager.Commands.UpdateCommand(control.Command, null);
		}

		public virtual CommandStatus InvokeCommand(ICommandBarControl control)
		{
			if (control.Command == null)
				return CommandStatus.NotSupported;

			return ServiceManager.Commands.InvokeCommand(control.Command, null);
		}

		/// <summary>
		/// Listeners see the click before the command runs. Afterwards the command is re-queried,
		/// so the control shows the state the command left behind.
		/// </summary>
		public virtual void OnItemClicked(IInternalBarControl control)
		{
			if (ItemClicked != null)
				ItemClicked(control, EventArgs.Empty);

			InvokeCommand(control);
			
			UpdateCommand(control);
			
			control.UpdateState(false);
		}

		public virtual void OnBeforePopup(ref bool cancelPopup)
		{
		}

		public event EventHandler ItemClicked;

		/// <summary>
		/// Each control with a command takes the entry from the first active shortcut table that
		/// has one, in table order. With no match its shortcut is set to null, clearing an earlier
		/// one.
		/// </summary>
		protected void UpdateShortcuts()
		{
			System.Collections.IList tables = CommandBarService.GetActiveShortcutTables();
			for (int i = 0; i < controls.Count; i++)
			{
				IInternalBarControl internalControl = (IInternalBarControl)controls[i];
				ICommand command = internalControl.Command;
				if (command != null)
				{
					IShortcutTableEntry entry = null;
					for (int j = 0; j < tables.Count; j++)
					{
						IShortcutTableEntry tableEntry = ((IShortcutTable)tables[j]).FindEntry(command);
						if (tableEntry != null)
						{
							entry = tableEntry;
							break;
						}
					}

					internalControl.Shortcut = entry;
				}
			}
		}
	}

	/// <summary>
	/// A submenu hung on a parent bar: the constructor adds a SubMenu control to the parent and
	/// uses that control as this bar's native item. Its own controls are created the first time the
	/// submenu is about to open.
	/// </summary>
	internal class MenuBar : CommandBarBase
	{
		protected string parentName;
		protected ICommand command;
		/// <summary>
		/// Set on the first BeforePopup. Created reads this flag instead of nativeItem, which the
		/// constructor already sets, so links are not built before the first opening.
		/// </summary>
		protected bool created;

		public MenuBar(DevExpress.XtraBars.BarManager barManager, ICommandBar parentMenu, string name, string displayName, int position, ICommand command, Guid id) :
			 base(barManager, CommandBarType.MenuContainer, name, displayName, id)
		{
			if (parentMenu == null)
				throw new OperationAbortedException();

			this.command = command;
			parentName = parentMenu.Name;
			SubMenuControl subMenuControl = parentMenu.AddControl(command, CommandBarControlType.SubMenu, position) as SubMenuControl;
			subMenuControl.SetSubMenu(this);
			// The submenu's native item may already exist if the parent bar is created; otherwise
			// setup waits for BarItemCreated.
			if (subMenuControl.Created)
				subMenuControl_BarItemCreated(subMenuControl, EventArgs.Empty);
			else
				subMenuControl.BarItemCreated += new EventHandler(subMenuControl_BarItemCreated);
			
			// Only submenus of the bar named CRMainMenu clear PopupMenuVisible when they close.
			if (parentName == "CRMainMenu")
				((DevExpress.XtraBars.BarSubItem)subMenuControl.BarItem).CloseUp += new EventHandler(menuBar_CloseUp);

			nativeItem = subMenuControl;
		}
		
		private void menuBar_CloseUp(object sender, EventArgs e)
		{
			// While a link is still pressed the flag stays set; OnItemClicked clears it once the
			// click has been handled.
			if (barManager.SelectionInfo.PressedLink == null)
				((CommandBarService)ServiceManager.CommandBars).PopupMenuVisible = false;
		}

		public override string ParentName
		{
			get { return parentName; }
		}

		public override bool Visible
		{
			get { return ((SubMenuControl)nativeItem).Visible; }
			set { ((SubMenuControl)nativeItem).Visible = value; }
		}

		public override DevExpress.XtraBars.LinksInfo LinksPersistInfo
		{
			get { return ((DevExpress.XtraBars.BarSubItem)((SubMenuControl)nativeItem).BarItem).LinksPersistInfo; }
		}

		public override DevExpress.XtraBars.BarItemLinkCollection BarItemLinks
		{
			get { return ((DevExpress.XtraBars.BarSubItem)((SubMenuControl)nativeItem).BarItem).ItemLinks; }
		}

		protected override bool Created
		{
			get { return created; }
		}

		protected override IInternalBarControl CreateBarControl(ICommand command, CommandBarControlType type, int position)
		{
			IInternalBarControl control; 
			switch (type)
			{
				case CommandBarControlType.Button:
					control = new CommandBarButton(this, type, command, position);
					break;
				case CommandBarControlType.SubMenu:
					control = new SubMenuControl(this, type, command, position);
					break;
				default:
					throw new ArgumentException(string.Format(System.Globalization.CultureInfo.CurrentCulture,
						"Controls of type '{0}' are not supported.", type.ToString()));
			}

			return control;
		}

		/// <summary>
		/// Clears the native submenu's links, then removes this bar's SubMenu control from the
		/// parent bar if the parent is still registered. Deleting the bar therefore also removes
		/// its entry in the parent.
		/// </summary>
		protected override void ClearLinks()
		{
			SubMenuControl subMenuControl = (SubMenuControl)nativeItem;
			((DevExpress.XtraBars.BarSubItem)subMenuControl.BarItem).ClearLinks();
			
			ICommandBar parentMenu = (ICommandBar)ServiceManager.CommandBars[parentName];
			if (parentMenu != null)
				parentMenu.RemoveControl(subMenuControl);
		}

		public override void OnItemClicked(IInternalBarControl control)
		{
			// The finally clears PopupMenuVisible even when the command throws.
			try
			{
				base.OnItemClicked(control);
			}
			finally
			{
				((CommandBarService)ServiceManager.CommandBars).PopupMenuVisible = false;
			}
		}

		private void subMenuControl_BarItemCreated(object sender, EventArgs e)
		{
			SubMenuControl subMenuControl = (SubMenuControl)sender;
			// A null or empty display name leaves the control's current caption.
			if (!string.IsNullOrEmpty(displayName))
				subMenuControl.Caption = displayName;
			
			DevExpress.XtraBars.BarSubItem subMenu = (DevExpress.XtraBars.BarSubItem)subMenuControl.BarItem;
			subMenu.Name = name;
			subMenu.Popup += new EventHandler(subMenu_Popup);
			subMenu.BeforePopup += new EventHandler(subMenu_BeforePopup);
		}

		/// <summary>
		/// Controls are built once, on the first opening. Every opening then marks a popup as
		/// visible and refreshes command states and shortcuts.
		/// </summary>
		protected virtual void subMenu_BeforePopup(object sender, EventArgs e)
		{
			if (!created)
			{
				created = true;
				CreateControls();
			}
			((CommandBarService)ServiceManager.CommandBars).PopupMenuVisible = true;
			UpdateControls();
			UpdateShortcuts();
		}

		protected virtual void subMenu_Popup(object sender, EventArgs e)
		{
			((DevExpress.XtraBars.BarCustomContainerItemLink)((DevExpress.XtraBars.BarItemLinkReadOnlyCollection)((DevExpress.XtraBars.BarItem)sender).Links)[0]).SubControl.LayoutChanged();

			OnPopup();
		}
	}

	/// <summary>
	/// A submenu inside a PopupMenuBar, with no name and an empty id. It hands command updates and
	/// invocations to the owning popup, so they use that popup's objects and command target.
	/// </summary>
	internal sealed class PopupSubMenuBar : MenuBar
	{
		PopupMenuBar popupMenu;

		public PopupSubMenuBar(PopupMenuBar popupMenu, DevExpress.XtraBars.BarManager barManager, ICommandBar parentBar, string name, string displayName, int position, ICommand command) :
			base(barManager, parentBar, name, displayName, position, command, Guid.Empty)
		{
			this.popupMenu = popupMenu;
		}

		public override CommandStatus UpdateCommand(ICommandBarControl control)
		{
			return popupMenu.UpdateCommand(control);
		}

		public override CommandStatus InvokeCommand(ICommandBarControl control)
		{
			return popupMenu.InvokeCommand(control);
		}

		/// <summary>
		/// Children are built once by the popup menu's CreateControls from this submenu's command.
		/// Unlike the base, this handler leaves PopupMenuVisible and UpdateControls alone.
		/// </summary>
		protected override void subMenu_BeforePopup(object sender, EventArgs e)
		{
			if (!created)
			{
				created = true;
				popupMenu.CreateControls(this, command);
			}
			UpdateShortcuts();
		}
	}
	
	/// <summary>
	/// A context menu shown at a point. objects and primaryCommandTarget hold the context of the
	/// current showing and go with every update or invoke; closing clears them.
	/// </summary>
	internal class PopupMenuBar : CommandBarBase
	{
		DevExpress.XtraBars.PopupMenu nativeMenu;
		ICommandTarget primaryCommandTarget;
		System.Collections.ICollection objects;

        public PopupMenuBar(DevExpress.XtraBars.BarManager barManager, string name, Guid id) :
             base(barManager, CommandBarType.Popup, name, name, id)
		{
		}
		
		public override bool Visible
		{
			// Visibility follows the native menu; the setter ignores its value, and showing goes
			// through ShowPopup.
			get { return nativeMenu == null ? false : nativeMenu.Visible; }
			set { }
		}

		public override DevExpress.XtraBars.LinksInfo LinksPersistInfo
		{
			get { return nativeMenu == null ? null : nativeMenu.LinksPersistInfo; }
		}

		public override DevExpress.XtraBars.BarItemLinkCollection BarItemLinks
		{
			get { return nativeMenu == null ? null : nativeMenu.ItemLinks; }
		}
		
		public override CommandStatus UpdateCommand(ICommandBarControl control)
		{
			return ((CommandBarService)ServiceManager.CommandBars).UpdateCommand(control.Command, objects, primaryCommandTarget);
		}
		
		public override CommandStatus InvokeCommand(ICommandBarControl control)
		{
			nativeMenu.Manager.SelectionInfo.UnLockNullPressedChanging();
			return ((CommandBarService)ServiceManager.CommandBars).InvokeCommand(control.Command, objects,  primaryCommandTarget);
		}

		public override void ShowPopup(System.Drawing.Point position, ICommandTarget primaryCommandTarget)
		{
			ShowPopup(position, null, primaryCommandTarget);
		}

		/// <summary>
		/// Stores the context before showing so the BeforePopup handler can read it. If showing
		/// throws, the context is reset and the exception rethrown.
		/// </summary>
		internal void ShowPopup(System.Drawing.Point position, System.Collections.ICollection objects, ICommandTarget primaryCommandTarget)
		{
			if (nativeMenu == null)
				CreateNativeItem();

			this.primaryCommandTarget = primaryCommandTarget;
			this.objects = objects;
			try
			{
				nativeMenu.ShowPopup(position);
			}
			catch
			{
                this.primaryCommandTarget = null;
                this.objects = null;
                throw;
			}
		}

		/// <summary>
		/// Asks the command service for the commands under command in the current context. SubMenu
		/// entries become PopupSubMenuBar instances, whose constructor adds their control to
		/// commandBar; the rest are added directly. Hashtable order does not matter because the
		/// collection sorts by Position. Native links are created for all of them afterwards.
		/// </summary>
		internal void CreateControls(IInternalCommandBar commandBar, ICommand command)
		{
			System.Collections.Hashtable commands = ((CommandBarService)ServiceManager.CommandBars).GetCommands(command, this.objects, this.primaryCommandTarget);
			foreach (CommandInfo commandInfo in commands.Values)
			{
				if (commandInfo.ControlType == CommandBarControlType.SubMenu)
					new Devart.Shell.PopupSubMenuBar(this, barManager, commandBar, null, null, commandInfo.Position, commandInfo.Command);
				else
					commandBar.AddControl(commandInfo.Command, commandInfo.ControlType, commandInfo.Position);
			}
			
			commandBar.CreateControls();
		}

		protected override void CreateNativeItem()
		{
			nativeMenu = new DevExpress.XtraBars.PopupMenu();
			nativeMenu.Manager = barManager;
			nativeMenu.BeforePopup += new System.ComponentModel.CancelEventHandler(nativeMenu_BeforePopup);
			nativeMenu.CloseUp += new EventHandler(nativeMenu_CloseUp);

			nativeItem = nativeMenu;
		}

		protected override IInternalBarControl CreateBarControl(ICommand command, CommandBarControlType type, int position)
		{
			IInternalBarControl control = null;
			switch (type)
			{
				case CommandBarControlType.Button:
					control = new CommandBarButton(this, type, command, position);
					break;
				case CommandBarControlType.SubMenu:
					control = new PopupSubMenuControl(this, CommandBarControlType.SubMenu, command, position);
					break;
				default:
					throw new ArgumentException("Only type 'CommandBarControlType.Button' is supported.");
			}
			
			return control;
		}

		protected override void ClearLinks()
		{
			//don't clear links so that internal popups are not cleared
		}

		/// <summary>
		/// When objects are set, the content comes from the command service for that context; when
		/// they are not, the bar's own controls are created and refreshed.
		/// </summary>
		private void nativeMenu_BeforePopup(object sender, System.ComponentModel.CancelEventArgs e)
		{
			try
			{
				if (objects != null)
					CreateControls(this, null);
				else
				{
					CreateControls();
					UpdateControls();
				}
				
				UpdateShortcuts();
				
				OnPopup();
			}
			catch 
			{
				// A failure runs the close cleanup so no context is left behind.
				nativeMenu_CloseUp(this, null);
				throw;
			}
		}

		private void nativeMenu_CloseUp(object sender, EventArgs e)
		{
			primaryCommandTarget = null;
			// A menu shown with objects is temporary: on close it is deleted, which clears its
			// controls and unregisters it.
			if (objects != null)
			{
				objects = null;
				Delete();
			}
		}
	}
	
	/// <summary>
	/// A popup holding a single list control bound to an IListCommand. The control is built
	/// together with the native container, and AddControl is not supported.
	/// </summary>
	internal class PopupListBar : CommandBarBase
	{
		DevExpress.XtraBars.PopupControlContainer nativeList;
		IListCommand command;

		public PopupListBar(DevExpress.XtraBars.BarManager barManager, string name, Guid id, IListCommand command) :
			base(barManager, CommandBarType.ListContainer, name, name, id)
		{
			this.command = command;
		}

		public override bool Visible
		{
			get { return nativeList == null ? false : nativeList.Visible; }
			set	{ }
		}
		
		public override ICommandBarControl AddControl(ICommand command, CommandBarControlType type, int position)
		{
			throw new NotSupportedException();
		}

		public override CommandStatus InvokeCommand(ICommandBarControl control)
		{
			// The chosen index is copied into the command and the popup is hidden before the
			// command runs.
			command.SelectedIndex = ((PopupListBarControl)control).SelectedIndex;
			nativeList.HidePopup();
			return base.InvokeCommand(control);
		}

		protected override IInternalBarControl CreateBarControl(ICommand command, CommandBarControlType type, int position)
		{
			throw new NotImplementedException();
		}
		
		protected override void CreateNativeItem()
		{
			nativeList = new DevExpress.XtraBars.PopupControlContainer();
			nativeList.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			PopupListBarControl popupListBarControl = new PopupListBarControl(this, CommandBarControlType.List, command);
			nativeList.Controls.Add(popupListBarControl.NativeListBox);
			controls.Add(popupListBarControl);
			if (command != null)
				((Command)command).OnControlAdded(popupListBarControl);
			
				nativeItem = nativeList;
		}

		/// <summary>
		/// FillItems is true while the command is updated and reset in finally, even on error. The
		/// popup is cancelled unless the status is Supported and the command is visible. Reading
		/// NativeItem creates the container if needed, which puts the list control at controls[0].
		/// </summary>
		public override void OnBeforePopup(ref bool cancelPopup)
		{
			if (command != null)
			{
				command.FillItems = true;
				try
				{
					cancelPopup = ServiceManager.Commands.UpdateCommand(command, null) != CommandStatus.Supported ||
						!command.Visible;
				}
				finally
				{
					command.FillItems = false;
				}
			}
			
			if (!cancelPopup && NativeItem != null)
				((PopupListBarControl)controls[0]).UpdateState();
		}
	}
}
