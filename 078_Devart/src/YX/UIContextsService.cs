/*
 * Keeps named UI contexts that own command bars and tool windows, plus a wait-cursor service.
 * Registrations gathered by RegisterUIContext and the two auto-visibility methods become contexts
 * on the first call to Contexts, GetUIContextActive or SetUIContextActive; after that a non-empty
 * registration table is emptied and set to null. Activation changes can be suspended: while
 * suspended they are queued, and when the count returns to zero they are replayed, deactivations
 * first, inside a BarManager update. The cached subclass writes registrations to a stream and
 * rebuilds contexts when loading it. WaitService stacks cursors for nested Start/Stop pairs and
 * resets to the default cursor shortly after the outermost Stop.
 */
using System;
using System.Collections;
using SMG = Devart.Shell.ServiceManager.Globals;
using DevExpress.XtraBars;

namespace YX
{
	#region UIContextsService
	
internal partial class UIContextsService: Devart.Shell.IUIContextsService, Devart.Shell.IService
{
	/// <summary>
	/// Read from the shared variable "BarManager" when it exists, otherwise null; each use below
	/// checks for null.
	/// </summary>
	protected DevExpress.XtraBars.BarManager barManager;
	protected IX3 contexts;
	/// <summary>
	/// Set before Initialize runs, so a call that re-enters EnsureInitialized while Initialize is
	/// running does not start it a second time.
	/// </summary>
	protected bool initialized;

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	protected virtual void Initialize()
	{
		// The collection must exist before ApplyRegistrations, which adds contexts to it.
		contexts = CreateUIContextCollection();
		
		if (SMG.GetVariableExists("BarManager")) {
			barManager = (DevExpress.XtraBars.BarManager)SMG["BarManager"];
		}
		
		// The table can already be null here, because ApplyRegistrations and SaveToCache both set
		// it to null.
		if (registrations != null && registrations.Count > 0) {
			ApplyRegistrations();
		}
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	internal virtual Devart.Shell.IUIContext CreateContext(IX3 collection, string name, Guid guid)
	{
		return new UX0(collection, name, guid);
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	protected virtual IX3 CreateUIContextCollection()
	{
		return new IX3(this);
	}
	
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	private void EnsureInitialized()
	{
		if (!initialized) {
			initialized = true;
			Initialize();
		}
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	private void ApplyRegistrations()
	{
		// Creating registered contexts, applying the settings:
		foreach (UIContextRegistration registration in registrations.Values) {
			// contexts.BCn is given the registration's name and guid and yields the context to
			// fill; the guid is Guid.Empty when only the auto-visibility methods created the
			// registration.
			Devart.Shell.IUIContext context = contexts.BCn(registration.Name, registration.ContextGuid);
			
			foreach (string barName in registration.CommandBars) {
				
				// A bar name the shell cannot resolve is skipped without error; unknown tool
				// window guids below are handled the same way.
				Devart.Shell.ICommandBar commandBar = Devart.Shell.ServiceManager.CommandBars[barName];
				if (commandBar != null) {
					context.CommandBars.Add(commandBar);
				}
			}
			
			foreach (Guid windowGuid in registration.ToolWindows) {
				
				Devart.Shell.IToolWindow toolWindow = Devart.Shell.ServiceManager.Windows.FindToolWindow(windowGuid);
				if (toolWindow != null) {
					context.ToolWindows.Add(toolWindow);
				}
			}
		}
		
		// Registrations are applied only once; the table is emptied and released after its
		// contexts are built.
		registrations.Clear();
		registrations = null;
	}
	
	public Devart.Shell.IUIContextCollection ActiveContexts
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get {
			
			// Builds a new collection on each get, holding the contexts whose IsActive is true at
			// that moment.
			IX3 result = new IX3(this);
			
			// Reading the Contexts property rather than the field runs initialization first.
			foreach (Devart.Shell.IUIContext context in Contexts) {
				if (context.IsActive) {
					result.HCk(context);
				}
			}
			
			return result;
		}
	}
	
	public Devart.Shell.IUIContextCollection Contexts
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get {
			EnsureInitialized();
			return contexts;
		}
	}
	
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public bool GetUIContextActive(string name)
	{
		EnsureInitialized();
		Devart.Shell.IUIContext context = contexts[name];
		// A name for which contexts[name] yields null gives false.
		return context != null && context.IsActive;
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual void SetUIContextActive(string name, bool active)
	{
		EnsureInitialized();
		
		// Calls made while isApplying is set are ignored, so a change triggered by setting
		// IsActive cannot start another change.
		if (name == null || isApplying)
			return;
		
		Devart.Shell.IUIContext context = contexts[name];
		
		if (context != null) {
			if (suspendCount != 0) {
				// While suspended, only the last requested state per context is kept; for example,
				// true and then false for the same context leaves false.
				pendingStates[context] = active;
			} else {
				isApplying = true;
				try {
					context.IsActive = active;
				}
				finally {
					isApplying = false;
				}
			}
		}
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public void SetUIContextChangesSuspense(bool suspend)
	{
		// Suspend and resume calls made during a replay are ignored, so the count cannot change
		// while pending states are being applied.
		if (isApplying)
			return;
		
		EnsureInitialized();
		
		if (suspend) {
			suspendCount++;
		} else {
			suspendCount--;
		}
		
		// Too many resumes are clamped back to zero. Each call that leaves the count at zero
		// replays the queue: suspend, suspend, resume, resume moves the count 1, 2, 1, 0, and only
		// the last call replays. A resume without any suspend still reaches this branch with an
		// empty queue.
		if (suspendCount <= 0) {
			suspendCount = 0;
			
			// Bar changes made during the replay are grouped between BeginUpdate and EndUpdate.
			if (barManager != null)
				barManager.BeginUpdate();
			isApplying = true;
			try {
				// Two passes over the queue: every context queued as false is deactivated before
				// any context queued as true is activated.
				foreach (Devart.Shell.IUIContext deactivated in pendingStates.Keys) {
					if (!(bool)pendingStates[deactivated]) {
						deactivated.IsActive = false;
					}
				}
				foreach (Devart.Shell.IUIContext activated in pendingStates.Keys) {
					if ((bool)pendingStates[activated]) {
						activated.IsActive = true;
					}
				}
			
			} finally {
				// Runs even if an IsActive setter throws; in that case the Clear below is skipped
				// and the queued states remain.
				isApplying = false;
				if (barManager != null)
					barManager.EndUpdate();
			}
		
			pendingStates.Clear();
		}
	}
	
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public void RegisterUIContext(string name, Guid guid)
	{
		// Registering an existing name replaces only its guid and keeps the bars and windows
		// already collected, including a Guid.Empty placeholder made by the auto-visibility
		// methods.
		if (registrations[name] != null) {
			((UIContextRegistration)registrations[name]).ContextGuid = guid;
			return;
		}
		
		registrations[name] = new UIContextRegistration(name, guid);
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public void SetCommandBarAutoVisibility(string commandBarName, string contextName)
	{
		UIContextRegistration registration = registrations[contextName] as UIContextRegistration;
		if (registration == null) {
			
			// When no registration exists yet, a placeholder with Guid.Empty is created; a later
			// RegisterUIContext call fills in the guid.
			registrations[contextName] = registration = new UIContextRegistration(contextName, Guid.Empty);
		}
		registration.AddCommandBar(commandBarName);
	}
	
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public void SetToolWindowAutoVisibility(Guid toolWindowGuid, string contextName)
	{
		UIContextRegistration registration = registrations[contextName] as UIContextRegistration;
		if (registration == null) {
			
			registrations[contextName] = registration = new UIContextRegistration(contextName, Guid.Empty);
		}
		registration.AddToolWindow(toolWindowGuid);
	}
	
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public void Unload()
	{
		if (contexts != null) {
			
			contexts.Clear();
			contexts = null;
		}
	}
}

/// <summary>
/// Describes one context until it is built: command bars by name and tool windows by guid, each
/// list free of duplicates.
/// </summary>
internal sealed class UIContextRegistration
{
	public string Name;
	public Guid ContextGuid;
	public ArrayList CommandBars;
	public ArrayList ToolWindows;

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public UIContextRegistration(string name, Guid guid)
	{
		Name = name;
		ContextGuid = guid;
		CommandBars = new ArrayList();
		ToolWindows = new ArrayList();
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public void AddCommandBar(string commandBarName)
	{
		// ArrayList.Contains compares with Equals, so equal strings and equal Guid values count as
		// duplicates.
		if (CommandBars.Contains(commandBarName))
			return;
		
		CommandBars.Add(commandBarName);
	}
	
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public void AddToolWindow(Guid toolWindowGuid)
	{
		if (ToolWindows.Contains(toolWindowGuid))
			return;
		
		ToolWindows.Add(toolWindowGuid);
	}
}

internal class CachedUIContextsService: UIContextsService, Devart.Shell.ICacheable
{
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual void LoadFromCache(System.IO.Stream stream)
	{
		// Works like the private EnsureInitialized, so registrations made before loading are
		// applied first.
		if (!initialized) {
			
			initialized = true;
			Initialize();
		}
		
		// Stream layout, matching SaveToCache: context count, then for each context its name,
		// guid, bar count, bar names, window count and window guids.
		int count = Devart.Shell.Utils.StreamHelper.ReadInt(stream);
		
		for (int index = 0; index < count; index++) {
			string name = Devart.Shell.Utils.StreamHelper.ReadString(stream);
			Guid guid = Devart.Shell.Utils.StreamHelper.ReadGuid(stream);
			Devart.Shell.IUIContext context = contexts.BCn(name, guid);
			
			// CommandBars
			{
				int barCount = Devart.Shell.Utils.StreamHelper.ReadInt(stream);
				for (int barIndex = 0; barIndex < barCount; barIndex++) {
					string barName = Devart.Shell.Utils.StreamHelper.ReadString(stream);
					// Every bar name is read even when it does not resolve, which keeps the stream
					// position aligned for the next field.
					Devart.Shell.ICommandBar commandBar = Devart.Shell.ServiceManager.CommandBars[barName];
					
					if (commandBar != null) {
						context.CommandBars.Add(commandBar);
					}
				}
			}
			
			// ToolWindows
			{
				int windowCount = Devart.Shell.Utils.StreamHelper.ReadInt(stream);
				for (int windowIndex = 0; windowIndex < windowCount; windowIndex++) {
					Guid windowGuid = Devart.Shell.Utils.StreamHelper.ReadGuid(stream);
					Devart.Shell.IToolWindow toolWindow = Devart.Shell.ServiceManager.Windows.FindToolWindow(windowGuid);
					
					if (toolWindow != null) {
						context.ToolWindows.Add(toolWindow);
					}
				}
			}
		}
	}
	
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual void SaveToCache(System.IO.Stream stream)
	{
		// Pruning happens only when the shell's command bar collection is a bZ: names for which
		// its CqL returns false are dropped before writing.
		bZ commandBars = Devart.Shell.ServiceManager.CommandBars as bZ;
		
		if (commandBars != null) {
			foreach (string key in registrations.Keys) {
				
				UIContextRegistration registration = registrations[key] as UIContextRegistration;
				
				// The loop runs backwards, so RemoveAt never shifts an entry that has not been
				// checked yet.
				for (int index = registration.CommandBars.Count - 1; index >= 0; index--) {
					if (!commandBars.CqL((string)registration.CommandBars[index])) {
						registration.CommandBars.RemoveAt(index);
					}
				}
			}
		}
		
		System.Collections.ICollection values = registrations.Values;
		// The count comes first so LoadFromCache knows how many records to read.
		Devart.Shell.Utils.StreamHelper.WriteInt(stream, values.Count);
		
		foreach (UIContextRegistration item in values) {
			Devart.Shell.Utils.StreamHelper.WriteString(stream, item.Name);
			Devart.Shell.Utils.StreamHelper.WriteGuid(stream, item.ContextGuid);
			
			// CommandBars
			Devart.Shell.Utils.StreamHelper.WriteInt(stream, item.CommandBars.Count);
			foreach (string barName in item.CommandBars) {
				Devart.Shell.Utils.StreamHelper.WriteString(stream, barName);
			}
			
			// ToolWindows
			Devart.Shell.Utils.StreamHelper.WriteInt(stream, item.ToolWindows.Count);
			foreach (Guid windowGuid in item.ToolWindows) {
				Devart.Shell.Utils.StreamHelper.WriteGuid(stream, windowGuid);
			}
		}
		
		// After saving, the registration table is released, just as ApplyRegistrations does.
		registrations.Clear();
		registrations = null;
	}
	
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public void DiscardLoadedData()
	{
		// Do Nothing
	}
}

	#endregion UIContextsService
	
internal partial class UIContextsService: Devart.Shell.IUIContextsService
{
	#region Data
	/// <summary>
	/// Keyed by context name; each value is a UIContextRegistration.
	/// </summary>
	protected Hashtable registrations = new Hashtable();
	/// <summary>
	/// Keyed by context; each value is the boxed bool last requested while changes were suspended.
	/// </summary>
	private Hashtable pendingStates = new Hashtable();
	#endregion Data

	#region State
	/// <summary>
	/// Depth of nested suspend calls; pending states are replayed only when it returns to zero.
	/// </summary>
	private int suspendCount;
	private bool isApplying;
	#endregion State
}

}

namespace YX
{
	#region WaitService
	
  	internal class WaitService : Devart.Shell.IWaitService, Devart.Shell.IService
	{
		private System.Threading.Timer restoreTimer;
		private EventHandler restoreCursorHandler;
		
		private System.Windows.Forms.Cursor currentCursor;
		/// <summary>
		/// Holds one entry per open Start: Default for the outermost call, and the enclosing call's
		/// cursor for each nested one.
		/// </summary>
		private System.Collections.Stack cursorStack = new System.Collections.Stack();
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public WaitService()
		{
			restoreCursorHandler += RestoreDefaultCursor;
			// A due time of -1 (Timeout.Infinite) creates the timer stopped, and a period of 0
			// makes it fire only once when started.
			restoreTimer = new System.Threading.Timer(OnRestoreTimer, null, -1, 0);
		}
		
		public System.Windows.Forms.Cursor DefaultWaitCursor { 
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]	get {
				return System.Windows.Forms.Cursors.WaitCursor;
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void Unload()
		{
			restoreTimer.Dispose();
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void Start()
		{
			Start(DefaultWaitCursor);
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void Start(System.Windows.Forms.Cursor cursor)
		{
			// Cancels any pending restore, so Stop followed quickly by Start does not reset the
			// cursor to default.
			restoreTimer.Change(System.Threading.Timeout.Infinite, 0);
			
			// Example: Start(A) and then Start(B) leave the stack as [Default, A] with B shown;
			// the first Stop pops A and shows it, and the second Stop takes the branch for the
			// outermost call.
			if (cursorStack.Count > 0) {
				cursorStack.Push(currentCursor);
			} else {
				cursorStack.Push(System.Windows.Forms.Cursors.Default);
			}
			
			if (System.Windows.Forms.Cursor.Current != cursor) {
				System.Windows.Forms.Cursor.Current = cursor;
			}
			
			currentCursor = cursor;
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void Stop()
		{
			if (cursorStack.Count > 1) {
				System.Windows.Forms.Cursor previous = (System.Windows.Forms.Cursor)cursorStack.Pop();
				if (System.Windows.Forms.Cursor.Current != previous) {
					System.Windows.Forms.Cursor.Current = previous;
				}
			} else {
				// Stop must follow a matching Start; on an empty stack, Stack.Pop throws
				// InvalidOperationException.
				cursorStack.Pop();
				
				// The outermost Stop keeps a wait cursor and schedules the reset to Default 100 ms
				// later, unless another Start cancels it first.
				System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
				restoreTimer.Change(100, 0);
			}
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void RestoreDefaultCursor(object sender, EventArgs e)
		{
System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
		}

		/// <summary>
		/// System.Threading.Timer calls back on a thread-pool thread, so the cursor reset goes
		/// through SyncInvoke's BeginInvoke, which queues the call without waiting for it.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void OnRestoreTimer(object state)
		{
			((System.ComponentModel.ISynchronizeInvoke)Devart.Shell.ServiceManager.SyncInvoke).BeginInvoke(restoreCursorHandler, new object[] { this, EventArgs.Empty });
		}
	}
	
	#endregion WaitService
}
