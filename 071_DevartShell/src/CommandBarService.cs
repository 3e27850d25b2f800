/*
 * Wraps DevExpress XtraBars items behind the shell's command-bar interfaces. CommandBarBase keeps
 * controls sorted by Position and creates their native links lazily. It marks a group separator
 * wherever neighbours fall in different hundreds of Position, and routes clicks through the
 * shell's command service. MenuBar hangs itself under a SubMenu control of a parent bar.
 * PopupMenuBar builds a context menu from static controls, or from the commands available for a
 * set of objects, and deletes the latter on close. PopupSubMenuBar delegates to its owning
 * PopupMenuBar, and PopupListBar hosts one list control.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Devart.Shell.Common;
using Devart.Shell.Studio;
using System.Collections;
using System.Drawing.Design;
using System.Globalization;
using DevExpress.XtraBars;
using DevExpress.Utils;
using Devart.Common;
using System.Diagnostics.CodeAnalysis;

namespace Devart.Shell
{
	#region CommandBarBase
	/// <summary>
	/// Kept sorted by Position. The indexer returns null instead of throwing for an out-of-range
	/// index, which lets callers read missing neighbours at index -1 or Count.
	/// </summary>
	internal class CommandBarControlCollection : CollectionBase, ICommandBarControlCollection
	{
		public ICommandBarControl this[int index]
		{
			get
			{
				if (index < 0 || index >= List.Count)
					return null;
				return (ICommandBarControl) List[index];
			}
		}

		internal void Add(ICommandBarControl control)
		{
			int i = 0;
			// Skips every control whose Position is less than or equal to the new one, so equal
			// positions keep insertion order: with positions 10, 20, 20, 30, a new 20 goes in at
			// index 3.
			for (; i < List.Count && control.Position >= this[i].Position; i++)
			{}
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
		/// Positions in the same hundred share a group, and crossing a hundred boundary starts a
		/// new one. For example, 99 followed by 105 gives groups 0 and 1, so a separator goes
		/// before 105.
		/// </summary>
		protected const int ItemsPerGroup = 100;
		protected string name;
		protected string displayName;
		protected Guid uniqueId = Guid.Empty;
		protected CommandBarType type;
		protected Visibility visibility;
		protected CommandBarControlCollection controls = new CommandBarControlCollection();

		protected DevExpress.XtraBars.BarManager barManager;
		protected object nativeItem;

		public CommandBarBase(DevExpress.XtraBars.BarManager barManager, CommandBarType type, string name, string displayName, Guid id)
		{
			this.barManager = barManager;
			this.type = type;
			this.name = name;
			this.displayName = displayName;
			this.uniqueId = id;
		}

		#region Construction / Removal

		protected abstract IInternalBarControl CreateBarControl(ICommand command, CommandBarControlType type, int position);

		/// <summary>
		/// In the base class this means the native item exists; MenuBar overrides it to mean the
		/// submenu has been opened at least once.
		/// </summary>
		protected virtual bool Created
		{
			get { return nativeItem != null; }
		}

		protected virtual void CreateNativeItem()
		{
			throw new NotImplementedException();
		}

		protected virtual void CreateControlItem(IInternalBarControl control)
		{
			// Controls that are already created are skipped, so CreateControls can run repeatedly.
			if (!Created || control.IsCreated)
				return;

			int pos = controls.IndexOf(control);
			// At either end the collection indexer yields null, so the first control gets no
			// leading group separator.
			IInternalBarControl prevControl = (IInternalBarControl)controls[pos - 1];
			IInternalBarControl nextControl = (IInternalBarControl)controls[pos + 1];

			int insertIndex = GetInsertIndex(control, prevControl);
			InsertItemLink(control, insertIndex);

			UpdateControlGroup(control, prevControl, nextControl);

			control.UpdateState(true);
		}

		protected virtual void InsertItemLink(IInternalBarControl control, int insertIndex)
		{
			Control mainForm = ServiceManager.GetService(typeof(IMainForm)) as Control;
			// Live links are inserted only once the main form has a handle. Before that, the link
			// goes into the persisted link list, and RemoveControlLink undoes whichever of the two
			// was used.
			if (mainForm != null && mainForm.IsHandleCreated)
				control.BarItemLink = BarItemLinks.Insert(insertIndex, control.BarItem);
			else
			{
				control.LinkPersistInfo = new LinkPersistInfo(control.BarItem);
				LinksPersistInfo.Insert(insertIndex, control.LinkPersistInfo);
			}
		}

		protected virtual void ClearLinks()
		{
			for (int i = controls.Count - 1; i >= 0; i--)
				RemoveControlLink((IInternalBarControl)controls[i]);
		}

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
		#endregion

		#region Misc Methods

		protected void OnPopup()
		{
			if (Popup != null)
				Popup(this, EventArgs.Empty);
		}

		protected void UpdateShortcuts()
		{
			// For each control with a command, the first active shortcut table holding an entry
			// for that command wins. If none does, Shortcut is set to null, which clears any
			// earlier shortcut.
			IList entryTableList = CommandBarService.GetActiveShortcutTables();
			for (int i = 0; i < controls.Count; i++)
			{
				IInternalBarControl control = (IInternalBarControl)controls[i];
				ICommand command = control.Command;
				if (command != null)
				{
					IShortcutTableEntry entryTable = null;
					for (int j = 0; j < entryTableList.Count; j++)
					{
						IShortcutTableEntry entry = ((IShortcutTable)entryTableList[j]).FindEntry(command);
						if (entry != null)
						{
							entryTable = entry;
							break;
						}
					}
					control.Shortcut = entryTable;
				}
			}
		}

		/// <summary>
		/// The native index is counted among created controls only; it stops at the first created
		/// control positioned after the new one, except prevControl.
		/// </summary>
		private int GetInsertIndex(IInternalBarControl control, IInternalBarControl prevControl)
		{
			// With no previous control the link goes first. Example: created controls sit at 10
			// and 30, and a new control at 20 follows 10. Control 10 is counted, 20 is not created
			// yet, and 30 stops the loop, giving index 1.
			int insertIndex = 0;
			if (prevControl != null)
			{
				for (int i = 0; i < controls.Count; i++)
				{
					IInternalBarControl curControl = (IInternalBarControl)controls[i];
					if (curControl.IsCreated)
					{
						if (curControl.Position > control.Position && curControl != prevControl)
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
			// The control begins a group only when it has a predecessor in a different hundred.
			// The next control's flag is recomputed because its predecessor has just changed.
			control.SetBeginGroup(prevControl != null && (control.Position / ItemsPerGroup != prevControl.Position / ItemsPerGroup));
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
		#endregion

		#region ICommandBar members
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

		public virtual string ParentName { get { return null; } }

		public virtual CommandBarType Type
		{
			get { return type; }
		}

		public virtual Visibility Visibility
		{
			get { return visibility; }
			set { visibility = value; }
		}

		public abstract bool Visible
		{
			get;
			set;
		}

		public virtual ICommandBarControlCollection Controls
		{
			get { return controls; }
		}

		public virtual ICommandBarControl AddControl(ICommand command, CommandBarControlType type, int position)
		{
			// CreateBarControl may return null, in which case nothing is stored and null is
			// returned.
			IInternalBarControl control = CreateBarControl(command, type, position);
			if (control != null)
			{
				// The control goes into the sorted collection before CreateControlItem runs,
				// because that method finds neighbours by the control's index.
				this.controls.Add(control);
				CreateControlItem(control);
				if (command != null)
					((ICommandEx)command).AddControl(control);
			}
			return control;
		}

		public virtual void RemoveControl(ICommandBarControl control)
		{
			if (control == null)
				throw new ArgumentException("Control cannot be null.");
			if (control.ParentBar != this)
				throw new ArgumentException("Specified control does not belong to the current command bar.");
			IInternalBarControl internalControl = (IInternalBarControl)control;
			RemoveControlLink(internalControl);
			// After the removal, index i holds the former next control, with i - 1 and i + 1 as
			// its new neighbours. For example, removing B from A, B, C recomputes C's separator
			// against A.
			int i = controls.IndexOf(control);
			controls.Remove(control);
			if (control.Command != null)
				((ICommandEx)control.Command).RemoveControl(control);
			UpdateControlGroup((IInternalBarControl)controls[i], (IInternalBarControl)controls[i - 1], (IInternalBarControl)controls[i + 1]);
		}

		public virtual void Delete()
		{
			this.Visible = false;
			// Each command forgets its controls before the links and the collection are cleared.
			// The bar then leaves the service's CommandBars list, which is read as an IList.
			foreach (ICommandBarControl control in controls)
				if (control.Command != null)
					((ICommandEx)control.Command).RemoveControl(control);
			ClearLinks();
			controls.Clear();
			IList list = (IList)ServiceManager.CommandBars;
			if (list.Contains(this))
				list.Remove(this);
		}

		public virtual void ShowPopup(Point position, ICommandTarget priorCommandTarget)
		{
			throw new NotImplementedException();
		}

		public event EventHandler Popup;
		#endregion

		#region IInternalCommandBar members
		public virtual DevExpress.XtraBars.BarManager BarManager
		{
			get { return barManager; }
		}

		public virtual LinksInfo LinksPersistInfo
		{
			get { return null; }
		}

		public virtual DevExpress.XtraBars.BarItemLinkCollection BarItemLinks
		{
			get { return null; }
		}

		public virtual object NativeItem
		{
			get
			{
				// Built lazily. CreateNativeItem throws in the base class, so this works only for
				// subclasses that override it or set nativeItem themselves.
				if (nativeItem == null)
					CreateNativeItem();
				return nativeItem;
			}
		}

		public virtual void CreateControls()
		{
			for (int i = 0; i < controls.Count; i++)
				CreateControlItem((IInternalBarControl)controls[i]);
		}

		public virtual void UpdateControls()
		{
			for (int i = controls.Count - 1; i >= 0; i--)
				InternalUpdateControl(controls[i] as IInternalBarControl);
		}

		public virtual CommandStatus UpdateCommand(ICommandBarControl control)
		{
			// Without a command there is no status query. Otherwise the control prepares itself
			// first, and the shell command service is asked with no command target.
			if (control.Command == null)
				return CommandStatus.Unsupported;
			((IInternalBarControl)control).PrepareForUpdate();
			return ServiceManager.Commands.UpdateCommand(control.Command, null);
		}

		public virtual CommandStatus InvokeCommand(ICommandBarControl control)
		{
			if (control.Command == null)
				return CommandStatus.Unsupported;
			return ServiceManager.Commands.InvokeCommand(control.Command, null);
		}

		public virtual void OnItemClicked(IInternalBarControl control)
		{
			if (ItemClicked != null)
				ItemClicked(control, EventArgs.Empty);
			// ItemClicked fires before the command runs. Afterwards the status is queried again
			// and the control is redrawn from it.
			InvokeCommand(control);
			UpdateCommand(control);
			control.UpdateState(false);
		}

		public virtual void OnBeforePopup(ref bool cancelPopup)
		{
		}

		public event EventHandler ItemClicked;
		#endregion
	}
	#endregion

	#region MenuBar
	internal class MenuBar : CommandBarBase
	{
		protected string parentName;
		protected ICommand command;
		/// <summary>
		/// Set on the first BeforePopup. Until then CreateControlItem does nothing, so controls
		/// added earlier are all created in one pass by CreateControls.
		/// </summary>
		protected bool created;

		public MenuBar(DevExpress.XtraBars.BarManager barManager, ICommandBar parentMenu, string name, string displayName, int position, ICommand command, Guid id)
			: base(barManager, CommandBarType.MenuBar, name, displayName, id)
		{
			// Without a parent bar there is nothing to attach to, so construction is aborted.
			if (parentMenu == null)
				throw new OperationCanceledException();
			this.command = command;
			this.parentName = parentMenu.Name;
			// The submenu control is added to the parent bar and becomes this bar's native item.
			// Visible and both link lists are therefore read through its BarSubItem.
			SubMenuControl subMenuControl = parentMenu.AddControl(command, CommandBarControlType.SubMenu, position) as SubMenuControl;
			subMenuControl.SetSubMenu(this);
			// Naming and the popup hooks need the BarItem, so they run now if it exists, or later
			// when BarItemCreated fires.
			if (subMenuControl.Created)
				subMenuControl_BarItemCreated(subMenuControl, EventArgs.Empty);
			else
				subMenuControl.BarItemCreated += new EventHandler(subMenuControl_BarItemCreated);
			// Close-up resets the service's popup-visible flag only under the menu named by this
			// literal.
			if (parentName == "CRMainMenu")
				((BarSubItem)subMenuControl.BarItem).CloseUp += new EventHandler(menuBar_CloseUp);
			nativeItem = subMenuControl;
		}

		public override string ParentName { get { return parentName; } }

		public override bool Visible
		{
			get { return ((SubMenuControl)nativeItem).Visible; }
			set { ((SubMenuControl)nativeItem).Visible = value; }
		}

		public override DevExpress.XtraBars.LinksInfo LinksPersistInfo
		{
			get { return ((BarSubItem)((SubMenuControl)nativeItem).BarItem).LinksPersistInfo; }
		}

		public override DevExpress.XtraBars.BarItemLinkCollection BarItemLinks
		{
			get { return ((BarSubItem)((SubMenuControl)nativeItem).BarItem).ItemLinks; }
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
				case CommandBarControlType.Item:
				case CommandBarControlType.Button:
					control = new CommandBarButton(this, type, command, position);
					break;
				case CommandBarControlType.SubMenu:
					control = new PopupSubMenuControl(this, type, command, position);
					break;
				default:
					throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, "Controls of type '{0}' are not supported.", type.ToString()));
			}
			return control;
		}

		protected override void ClearLinks()
		{
			// Clears the submenu's links and detaches the submenu control from the parent bar,
			// which is looked up by name and may already be gone.
			SubMenuControl sbmenu = (SubMenuControl)nativeItem;
			((DevExpress.XtraBars.BarSubItem)sbmenu.BarItem).ClearLinks();
			ICommandBar menu = ServiceManager.CommandBars[parentName];
			if (menu != null)
				menu.RemoveControl(sbmenu);
		}

		public override void OnItemClicked(IInternalBarControl control)
		{
			try
			{
				base.OnItemClicked(control);
			}
			finally
			{
				// Clicking a SubMenu control keeps the popup open, so only other controls reset
				// the flag, even when the command throws.
				if (!(control is PopupSubMenuControl))
					((CommandBarService)ServiceManager.CommandBars).PopupMenuVisible = false;
			}
		}

		private void menuBar_CloseUp(object sender, EventArgs e)
		{
			// The flag is reset only when no link is pressed at close-up.
			if (this.barManager.SelectionInfo.PressedLink == null)
				((CommandBarService)ServiceManager.CommandBars).PopupMenuVisible = false;
		}

		private void subMenuControl_BarItemCreated(object sender, EventArgs e)
		{
			SubMenuControl subMenu = (SubMenuControl)sender;
			if (!string.IsNullOrEmpty(this.displayName))
				subMenu.Caption = this.displayName;

			DevExpress.XtraBars.BarSubItem subItem = (BarSubItem)subMenu.BarItem;
			subItem.Name = this.name;
			subItem.Popup += new EventHandler(subMenu_Popup);
			subItem.BeforePopup += new EventHandler(subMenu_BeforePopup);
		}

		protected virtual void subMenu_BeforePopup(object sender, EventArgs e)
		{
			// Controls are created on the first open only; state, shortcuts and the popup-visible
			// flag are refreshed on every open.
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
			// Each link's sub-control is told that its layout changed before Popup is raised.
			foreach (DevExpress.XtraBars.BarCustomContainerItemLink link in ((BarItem)sender).Links)
			{
				if (link.SubControl != null)
					((DevExpress.XtraBars.Controls.CustomControl)link.SubControl).LayoutChanged();
			}
			OnPopup();
		}
	}
	#endregion

	#region PopupSubMenuBar
	/// <summary>
	/// A submenu inside a PopupMenuBar, with Guid.Empty as its id. Command update and invoke go to
	/// the owning popup, so they use that popup's objects and command target.
	/// </summary>
	internal sealed class PopupSubMenuBar : MenuBar
	{
		private PopupMenuBar popupMenu;

		public PopupSubMenuBar(PopupMenuBar popupMenu, DevExpress.XtraBars.BarManager barManager, ICommandBar parentBar,
			string name, string displayName, int position, ICommand command)
			: base(barManager, parentBar, name, displayName, position, command, Guid.Empty)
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

		protected override void subMenu_BeforePopup(object sender, EventArgs e)
		{
			if (!created)
			{
				created = true;
				// Filled on the first open from the commands available under this submenu's
				// command. Unlike MenuBar, it does not set the popup-visible flag or update
				// control state here.
				popupMenu.CreateControls(this, command);
			}

			UpdateShortcuts();
		}
	}
	#endregion

	#region PopupMenuBar
	internal class PopupMenuBar : CommandBarBase
	{
		private PopupMenu nativeMenu;
		private ICommandTarget primaryCommandTarget;
		/// <summary>
		/// Together with primaryCommandTarget, this holds the context of the current showing:
		/// ShowPopup sets it and CloseUp clears it. A non-null collection means the menu is built
		/// from available commands and torn down on close.
		/// </summary>
		private ICollection objects;

		public PopupMenuBar(DevExpress.XtraBars.BarManager barManager, string name, Guid id)
			: base(barManager, CommandBarType.PopupMenu, name, name, id)
		{
		}

		public override bool Visible
		{
			get
			{
				if (nativeMenu == null)
					return false;
				return nativeMenu.Visible;
			}
			// Setting visibility is ignored; the menu appears only through ShowPopup.
			set { }
		}

		public override DevExpress.XtraBars.LinksInfo LinksPersistInfo
		{
			get
			{
				if (nativeMenu == null)
					return null;
				return nativeMenu.LinksPersistInfo;
			}
		}

		public override DevExpress.XtraBars.BarItemLinkCollection BarItemLinks
		{
			get
			{
				if (nativeMenu == null)
					return null;
				return nativeMenu.ItemLinks;
			}
		}

		public override CommandStatus UpdateCommand(ICommandBarControl control)
		{
			return ((CommandBarService)ServiceManager.CommandBars).UpdateCommand(control.Command, objects, primaryCommandTarget);
		}

		public override CommandStatus InvokeCommand(ICommandBarControl control)
		{
			nativeMenu.Manager.SelectionInfo.UnLockNullPressedChanging();
			return ((CommandBarService)ServiceManager.CommandBars).InvokeCommand(control.Command, objects, primaryCommandTarget);
		}

		public override void ShowPopup(Point position, ICommandTarget primaryCommandTarget)
		{
			ShowPopup(position, null, primaryCommandTarget);
		}

		internal void ShowPopup(Point position, ICollection objects, ICommandTarget primaryCommandTarget)
		{
			// The context is stored before showing so BeforePopup can use it. If showing throws,
			// the context is cleared and the exception rethrown.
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

		internal void CreateControls(IInternalCommandBar commandBar, ICommand command)
		{
			// Each available command becomes a control. SubMenu entries become PopupSubMenuBar
			// instances, whose constructor adds the SubMenu control to commandBar. Native links
			// are created once at the end.
			var availableCommands = ((CommandBarService)ServiceManager.CommandBars).GetAvailableCommands(command, objects, primaryCommandTarget);
			foreach (CommandInfo commandInfo in availableCommands)
			{
				if (commandInfo.ControlType == CommandBarControlType.SubMenu)
					new PopupSubMenuBar(this, barManager, commandBar, null, null, commandInfo.Position, commandInfo.Command);
				else
					commandBar.AddControl(commandInfo.Command, commandInfo.ControlType, commandInfo.Position);
			}
			commandBar.CreateControls();
		}

		protected override void CreateNativeItem()
		{
			// These handlers build the menu's contents before it shows and reset the context on
			// close.
			this.nativeMenu = new PopupMenu();
			nativeMenu.Manager = barManager;
			nativeMenu.BeforePopup += new System.ComponentModel.CancelEventHandler(nativeMenu_BeforePopup);
			nativeMenu.CloseUp += new EventHandler(nativeMenu_CloseUp);
			nativeItem = nativeMenu;
		}

		protected override IInternalBarControl CreateBarControl(ICommand command, Devart.Shell.CommandBarControlType type, int position)
		{
			IInternalBarControl control = null;
			switch (type)
			{
				case CommandBarControlType.Item:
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
		}

		private void nativeMenu_BeforePopup(object sender, System.ComponentModel.CancelEventArgs e)
		{
			try
			{
				// With objects, the controls are built from the available commands; otherwise the
				// static controls are created and refreshed.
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
				// this is a workaround, because if some exception occurs in event handler
				// then ClosedUp event is not fired and popup's state is corrupted.
				nativeMenu_CloseUp(this, null);
				throw;
			}
		}

		private void nativeMenu_CloseUp(object sender, EventArgs e)
		{
			primaryCommandTarget = null;
			// A menu built for objects is deleted on close, which drops its controls and its
			// entry, if any, in the service's bar list. A later showing therefore starts from an
			// empty control list.
			if (objects != null)
			{
				objects = null;
				Delete();
			}
		}
	}
	#endregion

	#region PopupListBar
	/// <summary>
	/// A popup hosting a single list control inside the native container; controls cannot be added
	/// from outside.
	/// </summary>
	internal class PopupListBar : CommandBarBase
	{
		private PopupControlContainer nativeList;
		private IListCommand command;

		public PopupListBar(DevExpress.XtraBars.BarManager barManager, string name, Guid id, IListCommand command)
			: base(barManager, CommandBarType.PopupList, name, name, id)
		{
			this.command = command;
		}

		public override bool Visible
		{
			get { return nativeList != null && nativeList.Visible; }
			set {}
		}

		public override ICommandBarControl AddControl(ICommand command, CommandBarControlType type, int position)
		{
			throw new NotSupportedException();
		}

		public override CommandStatus InvokeCommand(ICommandBarControl control)
		{
			// The chosen index is copied to the command and the popup is hidden before the command
			// runs.
			this.command.SelectedIndex = ((PopupListBarControl)control).SelectedIndex;
			nativeList.HidePopup();
			return base.InvokeCommand(control);
		}

		protected override IInternalBarControl CreateBarControl(ICommand command, CommandBarControlType type, int position)
		{
			throw new NotImplementedException();
		}

		protected override void CreateNativeItem()
		{
			nativeList = new PopupControlContainer();
			nativeList.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;

			PopupListBarControl listBarControl = new PopupListBarControl(this, CommandBarControlType.List, command);
			nativeList.Controls.Add(listBarControl.NativeListBox);
			controls.Add(listBarControl);
			if (command != null)
				((ICommandEx)command).AddControl(listBarControl);

			nativeItem = nativeList;
		}

		public override void OnBeforePopup(ref bool cancelPopup)
		{
			if (command != null)
			{
				// FillItems stays true only for this status update and is reset in finally even if
				// the update throws. The popup is cancelled unless the command is Enabled and
				// visible.
				command.FillItems = true;
				try
				{
					CommandStatus res = ServiceManager.Commands.UpdateCommand(command, null);
					cancelPopup = (res != CommandStatus.Enabled || ((ICommand)command).Visible == false);
				}
				finally
				{
					command.FillItems = false;
				}
			}
			// Reading NativeItem creates the container and its list control on first use, so
			// controls[0] exists afterwards.
			if (!cancelPopup && NativeItem != null)
				((PopupListBarControl)controls[0]).UpdateState();
		}
	}
	#endregion
}
