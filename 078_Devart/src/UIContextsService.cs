/*
 * Keeps the set of named UI contexts and switches them on and off. RegisterUIContext and the
 * auto-visibility setters collect data in pendingRegistrations, keyed by context name. The first
 * access to the contexts runs Initialize, which builds the collection and applies the pending
 * data; after that, each registration is applied as soon as it is made. SetUIContextActive changes
 * a context at once, or, while changes are suspended, records the wanted state in FVisibilities so
 * it can be replayed when the suspension ends. FIsReentering makes nested calls return early while
 * a state change is running.
 */
#region Using directives

using System;
using System.Collections;
using DevExpress.XtraBars;
using Devart.Shell;
#endregion

internal class UIContextsService : IUIContextsService
{
	protected BarManager barManager;
	protected Hashtable pendingRegistrations = new Hashtable();
	protected UIContextCollection contexts;
	protected bool isInitialized = false;
	/// <summary>
	/// Suspension depth: each suspend call raises it by one and each resume call lowers it by one.
	/// </summary>
	private int FSuspendEvents = 0;
	/// <summary>
	/// Maps each context to its last requested active flag during a suspension, so a later request
	/// for the same context overwrites an earlier one.
	/// </summary>
	private System.Collections.Hashtable FVisibilities = new Hashtable();
	private bool FIsReentering;

	protected virtual void Initialize()
	{
		contexts = CreateUIContextCollection();

		if (ServiceManager.Globals.GetVariableExists("BarManager"))
			barManager = (BarManager)ServiceManager.Globals["BarManager"];

		// ApplyTempData empties pendingRegistrations; registrations made after initialization
		// are applied as they arrive.
		if (pendingRegistrations != null && pendingRegistrations.Count > 0)
			ApplyTempData();
	}
	
	internal virtual IUIContext CreateContext(UIContextCollection collection, string name, Guid id)
	{
		return new UIContext(collection, name, id);
	}

	protected virtual UIContextCollection CreateUIContextCollection()
	{ return new UIContextCollection(this); }

	#region IShellUIContexts Members

	public IUIContextCollection ActiveContexts
	{
		get
		{
			// A new collection is built on each read, so the result is a snapshot and changing it
			// does not affect Contexts.
			UIContextCollection result = new UIContextCollection(this);
			foreach (IUIContext curContext in Contexts)
				if (curContext.IsActive)
					result.AddContext(curContext);
			return result;
		}
	}

	/// <summary>
	/// Collection of all known contexts.
	/// </summary>
	public IUIContextCollection Contexts
	{
		get
		{
			InitializeIfNeeded();
			return contexts;
		}
	}

	public bool GetUIContextActive(string contextName)
	{
		InitializeIfNeeded();
		IUIContext ctx = contexts[contextName];
		return (ctx != null && ctx.IsActive);
	}

	public virtual void SetUIContextActive(string contextName, bool active)
	{
		InitializeIfNeeded();
		// Calls made while another state change is running are ignored, which stops recursion from
		// code that the change triggers.
		if (contextName == null || FIsReentering) return;

		IUIContext context = contexts[contextName];
		if (context != null)
		{
			if (FSuspendEvents > 0)
				FVisibilities[context] = active;
			else try
				{
					FIsReentering = true;
					context.IsActive = active;
				}
				finally
				{
					FIsReentering = false;
				}
		}
	}

	public void SetUIContextChangesSuspense(bool suspended)
	{
		if (FIsReentering) return;
		InitializeIfNeeded();
		if (suspended)
			FSuspendEvents++;
		else
			FSuspendEvents--;

		// Extra resume calls are clamped to zero. Example: suspend, suspend, resume leaves the
		// depth at 1 and nothing is replayed; the next resume brings it to 0 and replays the
		// recorded states.
		if (FSuspendEvents <= 0)
		{
			FSuspendEvents = 0;
			// The replay uses barManager, so a BarManager global must have been found during
			// Initialize.
			barManager.BeginUpdate();
			FIsReentering = true;
			try
			{
				// Disable first
				foreach (IUIContext context in FVisibilities.Keys)
					if (!(bool)FVisibilities[context])
						context.IsActive = false;
				// Enable last
				foreach (IUIContext context in FVisibilities.Keys)
					if ((bool)FVisibilities[context])
						context.IsActive = true;
			}
			finally
			{
				FIsReentering = false;
				barManager.EndUpdate();
			}
			FVisibilities.Clear();
		}
	}

	/// <summary>
	/// Registering a name again only updates its id; the bars and windows already collected for it
	/// are kept.
	/// </summary>
	public void RegisterUIContext(string contextName, Guid id)
	{
		if (pendingRegistrations[contextName] != null)
			((ContextRegistration)pendingRegistrations[contextName]).contextId = id;
		else
			pendingRegistrations[contextName] = new ContextRegistration(contextName, id);
		ApplyIfInitialized();
	}

	public void SetCommandBarAutoVisibility(string commandBarName, string contextName)
	{
		// Auto-visibility may be set before the context is registered. In that case a placeholder
		// with Guid.Empty is created, and a later RegisterUIContext fills in the real id.
		ContextRegistration contextData = (ContextRegistration)pendingRegistrations[contextName];
		if (contextData == null)
			 pendingRegistrations[contextName] = contextData = new ContextRegistration(contextName, Guid.Empty);
		contextData.AddCommandBarName(commandBarName);
		ApplyIfInitialized();
	}

	public void SetToolWindowAutoVisibility(Guid toolWindowID, string contextName)
	{
		ContextRegistration contextData = (ContextRegistration)pendingRegistrations[contextName];
		if (contextData == null)
			pendingRegistrations[contextName] = contextData = new ContextRegistration(contextName, Guid.Empty);
		contextData.AddToolWindowId(toolWindowID);
		ApplyIfInitialized();
	}

	private void ApplyIfInitialized()
	{
		if (isInitialized && contexts != null)
			ApplyTempData();
	}

	public void Unload()
	{
		if (contexts != null)
		{
			contexts.Clear();
			contexts = null;
		}
	}

	#endregion

	private void InitializeIfNeeded()
	{
		if (!isInitialized)
		{
			isInitialized = true;
			Initialize();
		}
	}

	/// <summary>
	/// Existing contexts are reused by name, so pending data merges into them. Bars and windows
	/// that cannot be found now are discarded along with the rest of the table when it is cleared.
	/// </summary>
	private void ApplyTempData()
	{
		foreach (ContextRegistration data in pendingRegistrations.Values)
		{
			IUIContext context = contexts[data.contextName];
			if (context == null)
				context = contexts.NewContext(data.contextName, data.contextId);
			foreach (string name in data.commandBarNames)
			{
				ICommandBar item = ServiceManager.CommandBars[name];
				if (item != null)
					context.CommandBars.Add(item);
			}
			foreach (Guid guid in data.toolWindowIds)
			{
				IToolWindow item = ServiceManager.Windows.FindToolWindow(guid);
				if (item != null)
					context.ToolWindows.Add(item);
			}
		}
		pendingRegistrations.Clear();
	}
}
