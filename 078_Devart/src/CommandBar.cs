/*
 * Defines the command bars used inside the host shell and the manager that builds them. A plain
 * bar carries only its descriptive values. A context-menu bar asks the IVsUIShell service to show
 * its menu by Guid and falls back to the base popup. The manager creates a bar class for each bar
 * type and adds it to its list, and it hands control creation to menu and submenu parents. It
 * refreshes command state through the UI shell and watches shell broadcast messages so popups
 * close on activation changes. The constructor subscribes to broadcasts and Unload unsubscribes,
 * while Initialize supplies the ToolbarManager that the menu and submenu bars are built on.
 */
using System;
using Devart.Shell.Vs;
using DevExpress.XtraBars;
using Devart.Shell;
using PopupCommandBar = Devart.Shell.PopupMenuBar;

// In Devart.Shell.Vs, where VsShell creates the manager: in the global namespace CommandBar hid the
// host's Microsoft.VisualStudio.CommandBars.CommandBar from 036's command bar files.
namespace Devart.Shell.Vs {
/// <summary>
/// A bar that keeps only the values passed to its constructor. Visibility cannot be changed, it has
/// no control collection and AddControl returns null, so nothing can be placed on it. The manager
/// creates it only for separators.
/// </summary>
internal class CommandBar : ICommandBar
{
	private string name;
	private string displayName;
	private string parentName;
	private Guid id;
	private CommandBarType type;

	public CommandBar(CommandBarType type, string name, string displayName, string parentName, Guid id)
	{
		this.type = type;
		this.name = name;
		this.displayName = displayName;
		this.parentName = parentName;
		this.id = id;
	}

	public event EventHandler Popup;

	public string DisplayName
	{
		get { return this.displayName; }
	}

	public string Name
	{
		get { return this.name; }
	}

	public Guid Id
	{
		get { return this.id; }
	}

	public string ParentName
	{
		get { return this.parentName; }
	}

	public CommandBarType Type
	{
		get { return this.type; }
	}

	public bool Visible
	{
		// Reads as visible at all times, and the setter throws away any assigned value.
		get { return true; }
		set { }
	}

	public Visibility Visibility
	{
		// Reads as the enum's default value, and the setter throws away any assigned value.
		get { return default(Visibility); }
		set { }
	}

	public ICommandBarControlCollection Controls
	{
		// Callers get null here, not an empty collection, so they must check before enumerating.
		get { return null; }
	}

	public ICommandBarControl AddControl(ICommand command, CommandBarControlType type, int position)
	{
		return null;
	}

	public void RemoveControl(ICommandBarControl control)
	{
	}

	/// <summary>
	/// Nothing is drawn on screen: the position and target are ignored, and the method only raises
	/// Popup with empty arguments to whoever subscribed.
	/// </summary>
	public void ShowPopup(System.Drawing.Point position, ICommandTarget priorCommandTarget)
	{
		if (this.Popup != null)
		{
			this.Popup(this, EventArgs.Empty);
		}
	}

	/// <summary>
	/// Goes through the non-generic IList view of the shared CommandBars collection, so that
	/// collection must implement IList for removal to work.
	/// </summary>
	public void Delete()
	{
		((System.Collections.IList)ServiceManager.CommandBars).Remove(this);
	}
}

internal class ContextMenuCommandBar : PopupCommandBar
{
	private IVsServiceProvider services;

	public ContextMenuCommandBar(IVsServiceProvider serviceProvider, BarManager barManager, string name, Guid id) : base(barManager, name, id)
	{
		this.services = serviceProvider;
	}

	/// <summary>
	/// Trace: an Id of Guid.Empty goes straight to the base popup. Any other Id is passed to
	/// IVsUIShell.ShowContextMenu together with the position and a CommandTargetBridge around
	/// primaryCommandTarget.
	/// </summary>
	public override void ShowPopup(System.Drawing.Point position, ICommandTarget primaryCommandTarget)
	{
		Guid guid = this.Id;
		if (guid != Guid.Empty)
		{
			// POINTS stores 16-bit coordinates, so the screen position must fit within the short
			// range.
			Microsoft.VisualStudio.Shell.Interop.POINTS[] pts = new Microsoft.VisualStudio.Shell.Interop.POINTS[1];
			pts[0].x = (short)position.X;
			pts[0].y = (short)position.Y;

			uint flags = 0;

			int hr = (services.GetService(typeof(Microsoft.VisualStudio.Shell.Interop.SVsUIShell)) as Microsoft.VisualStudio.Shell.Interop.IVsUIShell).ShowContextMenu(
				flags, ref guid, 
				(int) 1, 
				pts,
				new Devart.Shell.Vs.CommandTargetBridge(primaryCommandTarget));
			// A non-negative HRESULT means the shell showed the menu, so any popup held by the
			// shared collection is hidden. A failure code shows the base popup instead.
			if (hr >= 0)
				((global::CommandBarCollection)ServiceManager.CommandBars).HidePopup();
			else
				base.ShowPopup(position, primaryCommandTarget);
		}
		else
		{
			base.ShowPopup(position, primaryCommandTarget);
		}
	}
}

/// <summary>
/// Chooses the concrete bar class for each bar type and receives IVsShell broadcast messages for as
/// long as it stays subscribed.
/// </summary>
internal class BroadcastingCommandBarManager : CommandBarManagerBase, Microsoft.VisualStudio.Shell.Interop.IVsBroadcastMessageEvents
{
	private IVsServiceProvider services;
	/// <summary>
	/// Subscription cookie from AdviseBroadcastMessages. A value of zero means there is nothing to
	/// unsubscribe.
	/// </summary>
	private uint cookie;
	private Microsoft.VisualStudio.Shell.Interop.IVsShell shellService;
	/// <summary>
	/// Makes UpdateControls calls run one at a time on this manager.
	/// </summary>
	private object updateLock = new object();

	public BroadcastingCommandBarManager(IVsServiceProvider serviceProvider)
	{
		if (serviceProvider == null)
			throw new ArgumentNullException("serviceProvider");

		this.services = serviceProvider;
		// The provider must supply IVsShell, because AdviseBroadcastMessages is called on the
		// result without a null check.
		this.shellService = (Microsoft.VisualStudio.Shell.Interop.IVsShell)serviceProvider.GetService(typeof(Microsoft.VisualStudio.Shell.Interop.SVsShell).GUID);
		this.shellService.AdviseBroadcastMessages(this, out this.cookie);
	}

	protected override void Initialize()
	{
		base.Initialize();
		// Menu and submenu bars are built on this BarManager, which comes from the global
		// "BarManager" entry.
		this.ToolbarManager = (BarManager) ServiceManager.Globals["BarManager"];
	}

	/// <summary>
	/// MenuBar gives a context-menu bar, Separator gives a plain bar, and SubMenu gives a MenuBar
	/// only when parentBar is set, with its visibility taken from defaultVisible. Any other type,
	/// or a SubMenu without a parent, returns null and adds nothing to List.
	/// </summary>
	protected override ICommandBar CreateCommandBar(CommandBarType type, string name, string displayName, ICommand command, string parentName, int position, Guid id, ICommandBar parentBar, bool defaultVisible)
	{
		ICommandBar commandBar = null;

		if (type == CommandBarType.MenuBar)
		{
			commandBar = new ContextMenuCommandBar(this.services, this.ToolbarManager, name, id);
		}
		else if (type == CommandBarType.Separator)
		{
			commandBar = new CommandBar(type, name, displayName, parentName, id);
		}
		else if (type == CommandBarType.SubMenu && parentBar != null)
		{
			commandBar = new MenuBar(this.ToolbarManager, parentBar, name, displayName, position, command, id);
			commandBar.Visible = defaultVisible;
		}

		if (commandBar != null)
			List.Add(commandBar);

		return commandBar;
	}

	/// <summary>
	/// Returns null when there is no parent, and also for any parent type other than MenuBar or
	/// SubMenu. The cast for MenuBar parents relies on CreateCommandBar having built a
	/// ContextMenuCommandBar for that type, so a MenuBar-typed bar of any other class would throw
	/// InvalidCastException.
	/// </summary>
	protected override ICommandBarControl CreateCommandControl(CommandBarControlType type, ICommand command, string commandBarName, int position, int width, bool showCaption, ICommandBar parentBar)
	{
		if (parentBar == null)
			return null;

		if (parentBar.Type == CommandBarType.MenuBar)
		{
			return ((ContextMenuCommandBar)parentBar).AddControl(command, type, position);
		}
		else if (parentBar.Type == CommandBarType.SubMenu)
		{
			return parentBar.AddControl(command, type, position);
		}


		return null;
	}
	
	protected override void AttachCommandBarToControl(ICommandBar commandBar, ICommandBarControl commandControl)
	{
	}

	/// <summary>
	/// The lock keeps concurrent callers from overlapping their UpdateCommandUI requests to the UI
	/// shell. The returned HRESULT is not acted on.
	/// </summary>
	public override void UpdateControls()
	{
        lock (this.updateLock)
        {
			Microsoft.VisualStudio.Shell.Interop.IVsUIShell shell =
				(Microsoft.VisualStudio.Shell.Interop.IVsUIShell)this.services.GetService(typeof(Microsoft.VisualStudio.Shell.Interop.SVsUIShell));
			int hr = shell.UpdateCommandUI(0);
		}
	}

	/// <summary>
	/// The cookie is reset after unsubscribing, so a second Unload skips the unadvise call and only
	/// clears the service and runs the base unload again.
	/// </summary>
	public override void Unload()
	{
		if (this.cookie != 0)
		{
			if (this.shellService != null)
				this.shellService.UnadviseBroadcastMessages(this.cookie);
			this.cookie = 0;
		}
		this.shellService = null;
		base.Unload();
	}

	/// <summary>
	/// The message arrives both when the app gains activation and when it loses it, so any open
	/// popup closes in either case. Every message is answered with 0.
	/// </summary>
	public int OnBroadcastMessage(uint msg, IntPtr wParam, IntPtr lParam)
	{
		if (msg == 28) // WM_ACTIVATEAPP
		{
			HidePopup();
		}
		return 0;
	}
}
}
