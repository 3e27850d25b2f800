namespace Devart.Shell.Vs
{
	using System;
	using System.Collections;
	using Devart.Shell;

	/// <summary>Empty collection of command bars.</summary>
	internal class CommandBarCollection : CollectionBase, ICommandBarCollection
	{
		public CommandBarCollection() {}

		#region Implementation of ICommandBarCollection
		public ICommandBar this[int index]
		{
			get
			{
				return null;
			}
		}

		public void Add(ICommandBar bar) {}
		public void Remove(ICommandBar bar) {}

		public bool Contains(ICommandBar bar)
		{
			return false;
		}

		public int IndexOf(string name)
		{
			return -1;
		}
		#endregion
	}

	/// <summary>The collection objects describing the ToolWindows that are in the UI context.</summary>
	internal class ToolWindowCollection : CollectionBase, IToolWindowCollection
	{
		public ToolWindowCollection() {}

		#region Implementation of IToolWindowCollection
		/// <summary>Gets the tool window by its index in the collection.</summary>
		public IToolWindow this[int index]
		{
			get
			{
				return null;
			}
		}

		/// <summary>Adds a tool window to the collection.</summary>
		/// <param name="toolWindow">The tool window instance.</param>
		public void Add(IToolWindow toolWindow) {}

		/// <summary>Removes a toolwindow from the collection.</summary>
		/// <param name="toolWindow">The tool window instance.</param>
		public void Remove(IToolWindow toolWindow) {}

		public bool Contains(IToolWindow window)
		{
			return false;
		}

		/// <summary>Gets the index in the collection of the specified tool window.</summary>
		/// <param name="windowId">The ID of the tool window being located.</param>
		public int IndexOf(Guid windowId)
		{
			return -1;
		}
		#endregion
	}

	/// <summary>A UI context describing a task dependent set of ToolWindows and
	/// CommandBars.</summary>
	internal class UIContextInfo : IUIContext
	{
		#region Private members
		/// <summary>A uinque context name</summary>
		private string name;
		/// <summary>A uinque context ID</summary>
		private Guid id;
		/// <summary>A list of CommandBars that are in the UI context.</summary>
		private CommandBarCollection commandBars;
		/// <summary>A list of ToolWindows that are in the UI context.</summary>
		private ToolWindowCollection toolWindows;
		/// <summary>Reference to context collection.</summary>
		private UIContextCollection collection;
		/// <summary>A flag specifying whether the context is active.</summary>
		private bool isActive;
		#endregion

		#region Constructor
		/// <summary>Initializes an instance of UIContextInfo class.</summary>
		/// <param name="collection">The context collection.</param>
		/// <param name="name">The context name.</param>
		/// <param name="id">The context IDs.</param>
		public UIContextInfo(UIContextCollection collection, string name, Guid id)
		{
			this.collection = collection;
			this.name = name;
			this.id = id;
		}
		#endregion

		#region Internal properties and methods
		/// <summary>Returns the context collection reference.</summary>
		public UIContextCollection GetCollection()
		{
			return this.collection;
		}

		/// <summary>Make UI context active.</summary>
		protected virtual void Activate()
		{
			if (isActive)
				return;

			// activate all elements in list
			ICommandBarCollection commandBars = CommandBars;
			for (int index = 0; index < commandBars.Count; index++)
			{
				// A bar that is visible but owned by no active context is marked Default, so a
				// later Deactivate leaves it shown; a hidden bar is shown unless the user hid it
				// explicitly.
				var commandBar = commandBars[index];
				if (commandBar.Visible)
				{
					if (!IsCommandBarInActiveContext(commandBar))
						commandBar.Visibility = Visibility.Default;
				}
				else if (commandBar.Visibility != Visibility.Hidden)
					commandBar.Visible = true;
			}

			IToolWindowCollection windows = this.ToolWindows;
			for (int index = 0; index < windows.Count; index++)
			{
				var window = windows[index];
				if (window.Visible)
				{
					if (!IsToolWindowInActiveContext(window))
						window.Visibility = WindowVisibility.Default;
				}
				else if (window.Visibility != WindowVisibility.Hidden)
					this.ChangeToolWindowVisibility(window, true);
			}

			// The flag is set only after the loops, so IsCommandBarInActiveContext does not count
			// this context during activation.
			isActive = true;
		}

		/// <summary>Make UI context not active.</summary>
		protected virtual void Deactivate()
		{
			if (!isActive)
				return;

			// The flag is cleared first so that the active-context checks below exclude this
			// context and only other contexts can keep a bar or window shown.
			isActive = false;

			// deactivate all elements in list
			foreach (ICommandBar commandBar in this.CommandBars)
			{
				// A bar already hidden when the context closes is recorded as Hidden, so the next
				// Activate keeps it hidden.
				if (!commandBar.Visible)
					commandBar.Visibility = Visibility.Hidden;
				else if (commandBar.Visibility != Visibility.Default)
				{
					if (!IsCommandBarInActiveContext(commandBar))
						commandBar.Visible = false;
				}
			}
			foreach (IToolWindow window in this.ToolWindows)
			{
				if (!window.Visible)
					window.Visibility = WindowVisibility.Hidden;
				else if (window.Visibility != WindowVisibility.Default)
				{
					if (!IsToolWindowInActiveContext(window))
						this.ChangeToolWindowVisibility(window, false);
				}
			}
		}
		/// <summary>Change an activation of single toolbar in this context.</summary>
		protected virtual void ChangeToolWindowVisibility(IToolWindow window, bool visible)
		{
			if (visible)
			{
				// An auto-hide window is only flagged visible, so it is not popped open; other
				// windows are shown without taking focus.
				if (window.AutoHides)
					window.Visible = true;
				else
					window.ShowNoActivate();
			}
			else
			{
				window.Close();
			}
		}
		#endregion

		#region Implementation of Devart.Shell.IUIContext
		/// <summary>Gets collection of <see cref="Devart.Shell.ICommandBar"/> objects that are
		/// in the UI context.</summary>
		public ICommandBarCollection CommandBars
		{
			get
			{
				if (this.commandBars == null)
					this.commandBars = new CommandBarCollection();
				return this.commandBars;
			}
		}

		/// <summary>Gets collection of <see cref="Devart.Shell.IToolWindow"/> objects that are
		/// in the UI context.</summary>
		public IToolWindowCollection ToolWindows
		{
			get
			{
				if (this.toolWindows == null)
					this.toolWindows = new ToolWindowCollection();
				return this.toolWindows;
			}
		}

		/// <summary>Gets the unique IDs for the UI context.</summary>
		public virtual Guid Id
		{
			get { return this.id; }
			set { this.id = value; }
		}

		/// <summary>Gets/sets a boolean indicating whether the context is active.</summary>
		public virtual bool IsActive
		{
			get { return this.isActive; }
			set
			{
				if (value)
					this.Activate();
				else
					this.Deactivate();
			}
		}
		#endregion

		#region Implementation of Devart.Shell.IUIContext
		/// <summary>Gets the unique name for the UI context.</summary>
		public string Name
		{
			get { return this.name; }
		}
		#endregion

		#region Private methods
		public static bool IsCommandBarInActiveContext(ICommandBar commandBar)
		{
			foreach (IUIContext context in ServiceManager.UIContexts.ActiveContexts)
			{
				foreach (ICommandBar bar in context.CommandBars)
				{
					// Matching is by reference, not by name.
					if (bar == commandBar)
						return true;
				}
			}
			return false;
		}
		public static bool IsToolWindowInActiveContext(IToolWindow window)
		{
			foreach (IUIContext context in ServiceManager.UIContexts.ActiveContexts)
			{
				foreach (IToolWindow win in context.ToolWindows)
				{
					if (win == window)
						return true;
				}
			}
			return false;
		}
		#endregion
	}

	#region UIContextCollection
	/// <summary>Defines a collection of ContextInfo objects.</summary>
	internal class UIContextCollection : CollectionBase, IUIContextCollection
	{
		#region Private fields
		private UIContextsService service;
		#endregion

		#region Constructors
		public UIContextCollection(UIContextsService service) 
		{
			this.service = service;
		}
		#endregion

		#region Private methods
		private int FindIndex(string name)
		{
			int result = -1;
			for (int i = 0; i < Count; i++)
			{
				if (this[i].Name == name)
				{
					result = i;
					break;
				}					
			}
			return result;
		}
		#endregion

		#region Internal methods
		public int AddContext(IUIContext value)
		{
			// Names must be unique within one collection; a duplicate throws instead of replacing
			// the existing context.
			if (FindIndex(value.Name) > -1)
				throw new Exception(string.Format(
					System.Globalization.CultureInfo.CurrentCulture, "Context {0} already exists.", value.Name));

			return List.Add(value);
		}

		public IUIContext CreateContext(string name, Guid id)
		{
			if (FindIndex(name) > -1)
				throw new Exception(string.Format(
					System.Globalization.CultureInfo.CurrentCulture, "Context {0} already exists.", name));

			// The service factory builds the context, so a derived service can supply its own
			// IUIContext type.
			IUIContext context = this.service.CreateContext(this, name, id);
			List.Add(context);
			return context;
		}

		public void RemoveContext(IUIContext context)
		{
			List.Remove(context);
		}
		#endregion

		#region IUIContextCollection implementation
		/// <summary>Returns a <see cref="Devart.Shell.IUIContext"/> object by the specified
		/// index.</summary>
		public IUIContext this[int index]
		{
			get
			{
				return (IUIContext)List[index];
			}
		}

		/// <summary>Gets the ContextInfo object by the specified name.</summary>
		public IUIContext this[string name]
		{
			get
			{
				int index = FindIndex(name);
				if (index > -1)
					return this[index];
				return null;
			}
		}
		#endregion
	}
	#endregion

	#region UIContextsService
	/// <summary>UIContextsService provides a central point within the IDE to balance the activity
	/// of CommandBar and ToolWindow instances.</summary>
	internal class UIContextsService : IUIContextsService
	{
		#region Private and protected members
		/// <summary>The bar manager of the IDE.</summary>
		protected DevExpress.XtraBars.BarManager barManager;
		/// <summary>A list of UIContexts.</summary>
		protected UIContextCollection contexts;
		/// <summary>A flag showing that the service is initialized.</summary>
		protected bool initialized = false;

		/// <summary>A count value that keeps track whether SetUIContextChangesSuspense function
		/// is called on pair basis.</summary>
		private int suspendCount = 0;
		/// <summary>A flag specifying whether context activity is being changed.</summary>
		private bool isChanging = false;

		/// <summary>A hashtable of automatically instantiated custom contexts.</summary>
		protected System.Collections.Hashtable customContexts = new System.Collections.Hashtable();
		/// <summary>A hash table of <see cref="IUIContext"/> objects that are to be activated.</summary>
		private System.Collections.Hashtable pendingContexts = new System.Collections.Hashtable();
		#endregion

		public UIContextsService()
		{
		}

		#region Private methods
		/// <summary>Initializes internal structure.</summary>
		protected virtual void Initialize()
		{
			// Initialize UIContext (command bars)
			this.contexts = this.CreateUIContextCollection();
			if (ServiceManager.Globals.GetVariableExists("BarManager"))
				this.barManager = (DevExpress.XtraBars.BarManager)ServiceManager.Globals["BarManager"];

			// create custom contexts
			if (this.customContexts != null && this.customContexts.Count > 0)
			{
				this.CreateCustomContexts();
			}
		}

		internal virtual IUIContext CreateContext(UIContextCollection collection, string name, Guid id)
		{
			return new UIContextInfo(collection, name, id);
		}

		/// <summary>Creates the collection of UI contexts.</summary>
		protected virtual UIContextCollection CreateUIContextCollection()
		{
			return new UIContextCollection(this);
		}
		private void EnsureInitialized()
		{
			if (!this.initialized)
			{
				this.initialized = true;
				this.Initialize();
			}
		}

		private void CreateCustomContexts()
		{
			foreach (CustomContextInfo info in this.customContexts.Values)
			{
				// Contexts registered through RegisterUIContext or the AutoVisibility methods are
				// built once, on first use; bars and windows that do not exist yet are skipped and
				// never added later.
				IUIContext context = this.contexts.CreateContext(info.Name, info.PackageId);
				foreach (string barName in info.CommandBars)
				{
					ICommandBar bar = ServiceManager.CommandBars[barName];
					if (bar != null)
						context.CommandBars.Add(bar);
				}

				foreach (Guid windowId in info.ToolWindows)
				{
					var window = ServiceManager.Windows.FindToolWindow(windowId);
					if (window != null)
						context.ToolWindows.Add(window);
				}
			}
			this.customContexts.Clear();
			// After initialization the table is empty; entries registered after that point are
			// recorded but not built into contexts.
			this.customContexts = new System.Collections.Hashtable();
		}
		#endregion

		#region Implementation of Devart.Shell.IContextService
		/// <summary>Contexts that are currently active.</summary>
		public IUIContextCollection ActiveContexts
		{
			get
			{
				// A new snapshot is built on each call; it holds only contexts active at that
				// moment and is not kept up to date.
				var result = new UIContextCollection(this);
				foreach (IUIContext context in this.Contexts)
				{
					if (context.IsActive)
						result.AddContext(context);
				}
				return result;
			}
		}

		/// <summary>Gets a collection of all of the contexts currently in the environment.</summary>
		public IUIContextCollection Contexts
		{
			get
			{
				this.EnsureInitialized();
				return this.contexts;
			}
		}

		public bool GetUIContextActive(string contextName)
		{
			this.EnsureInitialized();
			var context = this.contexts[contextName];
			return context != null && context.IsActive;
		}

		/// <summary>Make the specified UI context active.</summary>
		public virtual void SetUIContextActive(string contextName, bool value)
		{
			this.EnsureInitialized();

			// Ignore recursive calls.
			if (contextName == null || this.isChanging)
				return;

			IUIContext uiContext = this.contexts[contextName];
			if (uiContext != null)
			{
				if (this.suspendCount > 0)
				{
					// Keep requested context in list and process them at once while module
					// is unlocked.
					this.pendingContexts[uiContext] = value;
				}
				else
				{
					this.isChanging = true;
					try
					{
						uiContext.IsActive = value;
					}
					finally
					{
						this.isChanging = false;
					}
				}
			}
		}

		/// <summary>Sets whether UI context changes are forbidden.</summary>
		/// <param name="value"><c>true</c> forbids changes of UIContext.
		/// <c>false</c> starts to process UIContext changes.</param>
		public void SetUIContextChangesSuspense(bool value)
		{
			// Suspend or resume calls made during a change are ignored, so they do not count
			// toward the pairing.
			if (this.isChanging)
				return;
			this.EnsureInitialized();

			if (value)
				this.suspendCount++;
			else
				this.suspendCount--;

			// Extra resume calls clamp the count at zero; every resume at zero flushes the pending
			// changes.
			if (this.suspendCount <= 0)
			{
				this.suspendCount = 0;

				// Execute accumulated UIContexts changes.
				if (this.barManager != null)
					this.barManager.BeginUpdate();
				this.isChanging = true;
				try
				{
					// First deactivate all contexts that are disabled now.
					foreach (IUIContext context in this.pendingContexts.Keys)
					{
						if (!(bool)this.pendingContexts[context])
							context.IsActive = false;
					}

					// Now process only active contexts
					foreach (IUIContext context in this.pendingContexts.Keys)
					{
						if ((bool)this.pendingContexts[context])
							context.IsActive = true;
					}
				}
				finally
				{
					this.isChanging = false;
					if (this.barManager != null)
						this.barManager.EndUpdate();
				}
				this.pendingContexts.Clear();
			}
		}

		/// <summary>Registers UI context that is to be reinstantiated on each IDE session.</summary>
		/// <param name="name">Name of registered UI context.</param>
		/// <param name="id">VSPackage ID that owns this UI context.</param>
		public void RegisterUIContext(string name, Guid id)
		{
			// Re-registering a name only updates the package id and keeps the bars and windows
			// already attached.
			if (this.customContexts[name] != null)
			{
				((CustomContextInfo)customContexts[name]).PackageId = id;
				return;
			}
			this.customContexts[name] = new CustomContextInfo(name, id);
		}
		/// <summary>Attaches a command bar to the specified UI context.</summary>
		/// <param name="commandBarName">Name of command bar.</param>
		/// <param name="contextName">Name of target UI context.</param>
		public void SetCommandBarAutoVisibility(string commandBarName, string contextName)
		{
			var info = customContexts[contextName] as CustomContextInfo;
			if (info == null)
			{
				// Attaching before registration creates the entry with an empty package id, which
				// RegisterUIContext can fill in later.
				customContexts[contextName] = info = new CustomContextInfo(contextName, Guid.Empty);
			}
			info.AddCommandBar(commandBarName);
		}
		/// <summary>Attaches a tool window to the specified UI context.</summary>
		/// <param name="windowId">ID of the tool window.</param>
		/// <param name="contextName">Name of target UI context.</param>
		public void SetToolWindowAutoVisibility(Guid windowId, string contextName)
		{
			var info = customContexts[contextName] as CustomContextInfo;
			if (info == null)
			{
				customContexts[contextName] = info = new CustomContextInfo(contextName, Guid.Empty);
			}
			info.AddToolWindow(windowId);
		}

		/// <summary>Called by the service manager to unload the service.</summary>
		public void Unload()
		{
			if (this.contexts != null)
			{
				this.contexts.Clear();
				this.contexts = null;
			}
		}
		#endregion
	}
	#endregion

	#region Auxiliary classes
	/// <summary>Provide information for a custom context.</summary>
	internal sealed class CustomContextInfo
	{
		public string Name;
		public Guid PackageId;
		/// <summary>CommandBar windows automatically visible.</summary>
		public ArrayList CommandBars;
		/// <summary>ToolWindows windows visible only in context.</summary>
		public ArrayList ToolWindows;

		public CustomContextInfo(string name, Guid guid)
		{
			Name = name;
			PackageId = guid;
			CommandBars = new ArrayList();
			ToolWindows = new ArrayList();
		}
		public void AddCommandBar(string commandBarName)
		{
			// Duplicate names are ignored, so each bar is added to the context only once.
			if (CommandBars.Contains(commandBarName))
				return;
			CommandBars.Add(commandBarName);
		}
		public void AddToolWindow(Guid windowId)
		{
			if (ToolWindows.Contains(windowId))
				return;
			ToolWindows.Add(windowId);
		}
	}
	#endregion
}
