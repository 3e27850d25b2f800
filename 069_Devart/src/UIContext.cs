/*
 * Switches command bars and tool windows on and off as a named UI context is activated or
 * deactivated through IUIContext.IsActive. Activate shows members that were not marked Never and
 * marks visible ones that no active context owns as Hidden. Deactivate marks already-invisible
 * members Never and hides visible ones unless another active context still owns them. UIContext2
 * wraps each tool window change in a suppressed state.
 */
using System;
using System.Windows.Forms;

using Devart.Shell;

partial class UIContext : IUIContext
{
	private ShellHost FShellService;
	private string FName;
	private Guid FGuid;
	private CommandBarCollectionImpl FCommandBars;
	private ToolWindowCollectionImpl FToolWindows;
	/// <summary>
	/// Guards Activate and Deactivate so that repeated calls with the same state do nothing.
	/// </summary>
	private bool FActive;

	public UIContext(ShellHost aShellService, string aName, Guid aID)
	{
		FShellService = aShellService;
		FName = aName;
		FGuid = aID;
	}

	public ShellHost Host { get { return FShellService; } }

	#region methods

	protected virtual void Activate()
	{
		if (FActive)
			return;
		ICommandBarCollection xBars = CommandBars;
		for (int i = 0; i < xBars.Count; i++)
		{
			ICommandBar xCommandBar = xBars[i];
			if (xCommandBar.Visible)
			{
				if (!IsCommandBarActive(xCommandBar))
					xCommandBar.Visibility = Visibility.Hidden;
			}
			else
			{
				// Bars that were already invisible at the last Deactivate were set to Never, so
				// they stay hidden here. Only bars closed by the context come back.
				if (xCommandBar.Visibility != Visibility.Never)
					xCommandBar.Visible = true;
			}
		}

		IToolWindowCollection xToolWindows = ToolWindows;
		for (int i = 0; i < xToolWindows.Count; i++)
		{
			IToolWindow xToolWindow = xToolWindows[i];
			if (xToolWindow.Visible)
			{
				if (!IsToolWindowActive(xToolWindow))
					xToolWindow.Visibility = WindowVisibility.Hidden;
			}
			else
			{
				if (xToolWindow.Visibility != WindowVisibility.Never)
					ApplyToolWindowState(xToolWindow, true);
			}
		}
		FActive = true;
	}

	protected virtual void Deactivate()
	{
		if (!FActive)
			return;

		// Cleared before the scans, so a second Deactivate call returns early.
		FActive = false;
		foreach (ICommandBar xCommandBar in CommandBars)
		{
			if (!xCommandBar.Visible)
				xCommandBar.Visibility = Visibility.Never;
			else
			{
				// A Hidden bar is left shown, and so is a bar listed by any active context. Only
				// bars owned solely by inactive contexts are turned off.
				if (xCommandBar.Visibility != Visibility.Hidden && 
					!IsCommandBarActive(xCommandBar))
					xCommandBar.Visible = false;
			}
		}
		foreach (IToolWindow xToolWindow in ToolWindows)
		{
			if (!xToolWindow.Visible)
				xToolWindow.Visibility = WindowVisibility.Never;
			else
			{
				if (xToolWindow.Visibility != WindowVisibility.Hidden && 
					!IsToolWindowActive(xToolWindow))
					ApplyToolWindowState(xToolWindow, false);
			}
		}
	}

	/// <summary>
	/// When showing, an auto-hide window is only made visible and any other window is shown without
	/// taking focus. When not showing, the window is closed.
	/// </summary>
	protected virtual void ApplyToolWindowState(IToolWindow aWindow, bool aShow)
	{
		if (aShow)
		{
			if (aWindow.AutoHides)
				aWindow.Visible = true;
			else
				aWindow.ShowNoActivate();
		}
		else
			aWindow.Close();
	}
	#endregion
	#region IUIContext Members

	ICommandBarCollection IUIContext.CommandBars
	{
		get 
		{ 
			// Created lazily on first access, so a context never returns a null collection.
			if (FCommandBars == null)
				FCommandBars = new CommandBarCollectionImpl();
			return FCommandBars; 
		}
	}

	IToolWindowCollection IUIContext.ToolWindows
	{
		get 
		{ 
			if (FToolWindows == null)
				FToolWindows = new ToolWindowCollectionImpl(); 
			return FToolWindows; 
		}
	}

	public virtual Guid ContextId { get { return FGuid; } set { FGuid = value; }}


	bool IUIContext.IsActive
	{
		get{return FActive;}
		set
		{
			// Routed through Activate or Deactivate, whose FActive checks make repeated sets
			// no-ops.
			if (value)
				Activate();
			else
				Deactivate();
		}
	}
	string IUIContext.Name { get { return FName; } }
	#endregion

	public virtual bool IsCommandBarActive(ICommandBar aCommandBar)
	{
		// Items are matched by reference across every context listed as active, which may include
		// this one.
		foreach (IUIContext xUIContext in ServiceManager.UIContexts.ActiveContexts)
		{
			foreach (ICommandBar xCommandBar in xUIContext.CommandBars)
			{
				if (xCommandBar == aCommandBar)
					return true;
			}
		}
		return false;
	}

	public virtual bool IsToolWindowActive(IToolWindow aToolWindow)
	{
		foreach (IUIContext xUIContext in ServiceManager.UIContexts.ActiveContexts)
		{
			foreach (IToolWindow xToolWindow in xUIContext.ToolWindows)
			{
				if (xToolWindow == aToolWindow)
					return true;
			}
		}
		return false;
	}
}

class UIContext2 : UIContext
{
	public UIContext2(ShellHost aShellService, string aName, Guid aID)
		: base(aShellService, aName, aID)
	{
	}
	#region methods
	protected override void ApplyToolWindowState(IToolWindow aWindow, bool aShow)
	{
		((DockedToolWindow)aWindow).SetSuppressed(true);
		try
		{
			// The finally block clears suppression even if the base call throws. The casts require
			// every window to be a DockedToolWindow.
			base.ApplyToolWindowState(aWindow, aShow);
		}
		finally
		{
		((DockedToolWindow)aWindow).SetSuppressed(false);
		}
	}
	#endregion
}
