#region Using Directives
using DevExpress.XtraBars;
using System;
using System.Collections;

using Devart.Shell;
#endregion

/// <summary>
/// Defines a collection of command bars of a context.
/// </summary>
internal class CommandBarCollection2 : CollectionBase, ICommandBarCollection
{
	/// <summary>
	/// Placeholder collection: the indexer always yields null, Add and Remove do nothing, Contains
	/// is always false, so a context built on it holds no command bars.
	/// </summary>
	public CommandBarCollection2()
	{
	}

	public ICommandBar this[int index]
	{
		get { return null; }
	}

	public void Add(ICommandBar commandBar)
	{
	}

	public void Remove(ICommandBar commandBar)
	{
	}

	public bool Contains(ICommandBar commandBar)
	{
		return false;
	}

	public int IndexOf(string commandBarName)
	{
		return -1;
	}
}

/// <summary>
/// Defines a collection of tool windows of a context.
/// </summary>
internal class ToolWindowCollection : CollectionBase, IToolWindowCollection
{
	/// <summary>
	/// Placeholder collection: the indexer always yields null, Add and Remove do nothing, Contains
	/// is always false, so a context built on it holds no tool windows.
	/// </summary>
	public ToolWindowCollection()
	{
	}

	public IToolWindow this[int index]
	{
		get { return null; }
	}

	public void Add(IToolWindow toolWindow)
	{
	}

	public void Remove(IToolWindow toolWindow)
	{
	}

	public bool Contains(IToolWindow toolWindow)
	{
		return false;
	}

	public int IndexOf(Guid toolWindowID)
	{
		return -1;
	}
}

/// <summary>
/// Defines a collection of UI contexts.
/// </summary>
internal class UIContextCollection : CollectionBase, IUIContextCollection
{
	/// <summary>
	/// The owner creates the contexts made by NewContext, so a derived service can supply its own
	/// context type.
	/// </summary>
	public UIContextCollection(UIContextsService owner)
	{
		FOwner = owner;
	}

	UIContextsService FOwner;

	/// <summary>
	/// Retrieves item by specified index.
	/// </summary>
	/// <param name="index">Item's index</param>
	/// <returns></returns>
	public IUIContext this[int index]
	{
		get { return (IUIContext)this.List[index]; }
	}

	/// <summary>
	/// Retrieves item by specified name.
	/// </summary>
	/// <param name="name">Item's name</param>
	/// <returns></returns>
	public IUIContext this[string name]
	{
		get
		{
			int index = IndexOf(name);
			if (index > -1)
				return this[index];
			return null;
		}
	}

	/// <summary>
	/// Name comparison is ordinal and case-sensitive; only the first match is returned, so lookups
	/// by name see one context even if duplicates were added to List directly.
	/// </summary>
	private int IndexOf(string name)
	{	// search the very first only
		int result = -1;
		for (int i = 0; i < this.Count; i++)
			if (this[i].Name == name)
			{
				result = i;
				break;
			}
		return result;
	}

	/// <summary>
	/// Adds existing context.
	/// </summary>
	/// <param name="context">A new context</param>
	/// <returns></returns>
	public int AddContext(IUIContext context)
	{
		// Names must be unique; adding a second context with an existing name throws instead of
		// replacing it.
		if (IndexOf(context.Name) > -1)
			throw new Exception(string.Format(System.Globalization.CultureInfo.CurrentCulture, "Context {0} already exists.", context.Name));
		return this.List.Add(context);
	}

	/// <summary>
	/// Creates new context.
	/// </summary>
	/// <param name="name">Name of the context to create</param>
	/// <returns></returns>
	public IUIContext NewContext(string name, Guid id)
	{
		// The duplicate check runs before CreateContext, so a rejected name never creates a
		// context object.
		if (IndexOf(name) > -1)
			throw new Exception(string.Format(System.Globalization.CultureInfo.CurrentCulture, "Context {0} already exists.", name));
		IUIContext result = FOwner.CreateContext(this, name, id);
		this.List.Add(result);
		return result;
	}

	/// <summary>
	/// Removes a context.
	/// </summary>
	/// <param name="context">A context to remove.</param>
	public void Remove(IUIContext context)
	{ this.List.Remove(context); }
}

/// <summary>
/// A named context whose command bars and tool windows are shown when it turns active and hidden
/// when it turns inactive.
/// </summary>
internal class UIContext : IUIContext
{
	#region Fields

	private string FName;
	private Guid FId;
	private CommandBarCollection2 FMenus;
	private ToolWindowCollection FToolWindows;
	private UIContextCollection FCollection;
	private bool FActive;

	#endregion

	#region Constructors & destructors

	public UIContext(UIContextCollection collection, string name, Guid id)
	{
		FCollection = collection;
		FName = name;
		FId = id;
	}

	#endregion

	#region Protected members

	/// <summary>
	/// Obtains the collection owning the context.
	/// </summary>
	public UIContextCollection Collection
	{
		get { return FCollection; }
	}

	/// <summary>
	/// Activates the context.
	/// </summary>
	protected virtual void Activate()
	{
		// Activation is idempotent; a second call leaves visibilities untouched.
		if (FActive)
			return;

		ICommandBarCollection commandBars = this.CommandBars;
		for (int i = 0; i < commandBars.Count; i++)
		{
			ICommandBar item = commandBars[i];
			// An item already showing is only marked Visible when no active context claims it; a
			// hidden item is shown unless its Visibility was set to Hidden.
			if (item.Visible)
			{
				if (!IsCommandBarInActiveContext(item))
					item.Visibility = Visibility.Visible;
			}
			else if (item.Visibility != Visibility.Hidden)
				item.Visible = true;
		}

		IToolWindowCollection toolWindows = this.ToolWindows;
		for (int i = 0; i < toolWindows.Count; i++)
		{
			IToolWindow item = toolWindows[i];
			if (item.Visible == true)
			{
				if (!IsToolWindowInActiveContext(item))
					item.Visibility = WindowVisibility.Visible;
			}
			else if (item.Visibility != WindowVisibility.Hidden)
				ChangeToolWindowVisibility(item, true);
		}
		// The flag is set only after every item is processed, so the active-context checks above
		// do not count this context yet.
		this.FActive = true;
	}

	/// <summary>
	/// Determines if specified item belongs to an active context.
	/// </summary>
	/// <param name="item">A command bar to look for.</param>
	/// <returns></returns>
	public static bool IsCommandBarInActiveContext(ICommandBar item)
	{
		bool result = false;

		// Builds a fresh list of active contexts each call and scans every member, so cost grows
		// with contexts times items.
		foreach (IUIContext context in ServiceManager.UIContexts.ActiveContexts)
		{
			ICommandBarCollection MyList = context.CommandBars;
			foreach (ICommandBar comm in MyList)
			{
				if (comm == item)
				{
					result = true;
					break;
				}
			}
		}

		return result;
	}

	/// <summary>
	/// Determines if specified item belongs to an active context.
	/// </summary>
	/// <param name="item">A tool window to look for.</param>
	/// <returns></returns>
	public static bool IsToolWindowInActiveContext(IToolWindow item)
	{
		bool result = false;

		foreach (IUIContext context in ServiceManager.UIContexts.ActiveContexts)
		{
			IToolWindowCollection MyList = context.ToolWindows;
			foreach (IToolWindow comm in MyList)
			{
				if (comm == item)
				{
					result = true;
					break;
				}
			}
		}

		return result;

	}

	/// <summary>
	/// Deactivates context.
	/// </summary>
	protected virtual void Deactivate()
	{
		// The flag is cleared before the loops so the active-context checks skip this context and
		// only other active contexts keep an item showing.
		if (this.FActive == false)
			return;
		this.FActive = false;

		foreach (ICommandBar item in this.CommandBars)
		{
			// An item already hidden is marked Hidden so a later Activate leaves it closed.
			if (item.Visible == false)
				item.Visibility = Visibility.Hidden;
			else if (item.Visibility != Visibility.Visible && !IsCommandBarInActiveContext(item))
				item.Visible = false;
		}

		foreach (IToolWindow toolWnd in this.ToolWindows)
		{
			if (toolWnd.Visible == false)
				toolWnd.Visibility = WindowVisibility.Hidden;
			else if (toolWnd.Visibility != WindowVisibility.Visible && !IsToolWindowInActiveContext(toolWnd))
				ChangeToolWindowVisibility(toolWnd, false);
		}
	}

	protected virtual void ChangeToolWindowVisibility(IToolWindow toolWnd, bool show)
	{
		// Auto-hidden windows are only made visible; others are shown without taking focus.
		if (show)
			if (toolWnd.AutoHides)
				toolWnd.Visible = true;
			else
				toolWnd.ShowNoActivate();
		else
			toolWnd.Close();
	}
	#endregion

	#region IShellUIContext Members

	/// <summary>
	/// Collection of command bars of the context.
	/// </summary>
	public ICommandBarCollection CommandBars
	{
		// Created on first access, so a context never returns a null collection.
		get
		{
			if (FMenus == null)
				FMenus = new CommandBarCollection2();
			return FMenus;
		}
	}

	public IToolWindowCollection ToolWindows
	{
		get
		{
			if (FToolWindows == null)
				FToolWindows = new ToolWindowCollection();
			return FToolWindows;
		}
	}

	public virtual Guid Id
	{
		get { return FId; }
		set { FId = value; }
	}

	public virtual bool IsActive
	{
		get { return FActive; }
		// Setting true or false calls Activate or Deactivate even if the state is unchanged; both
		// return early in that case.
		set
		{
			if (value)
				Activate();
			else
				Deactivate();
		}
	}

	public string Name
	{
		get { return FName; }
	}

	#endregion
}
