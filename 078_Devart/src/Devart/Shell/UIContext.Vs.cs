/*
 * Manages named UI contexts, each owning a list of command bars and tool windows whose visibility
 * is switched when the context's IsActive property is set. UIContextCollection keeps context names
 * unique and builds new contexts through UIContextsService. During activation and deactivation
 * each context checks ServiceManager.UIContexts.ActiveContexts through ExistsInActive, so an item
 * that another active context also holds is not hidden.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Windows.Forms;
using EnvDTE;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using System.Runtime.Remoting.Messaging;

namespace Devart.Shell
{
	#region CommandBarCollection
	
	internal class CommandBarCollection : CollectionBase, ICommandBarCollection
	{
		// CommandBarCollection
		public CommandBarCollection()
		{
		}
		
		// ICommandBarCollection implementation
		public ICommandBar this[int index] 
		{ 
			get 
			{
				return null;
			}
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
	
	#endregion
	
	#region ToolWindowCollection
	
	internal class ToolWindowCollection : CollectionBase, IToolWindowCollection
	{
		// ToolWindowCollection
		public ToolWindowCollection()
		{
		}
		
		// IToolWindowCollection implementation
		public IToolWindow this[int index] 
		{ 
			get 
			{
				return null;
			}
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
	
	#endregion
	
	#region UIContext
	
	internal class UIContext : IUIContext
	{
		// Fields
		private string name;
		private Guid id;
		
		private CommandBarCollection commandBars;
		private ToolWindowCollection toolWindows;
		private UIContextCollection collection;
		private bool isActive;
		
		// UIContext
		public UIContext(UIContextCollection collection, string name, Guid id)
		{
			this.collection = collection;
			this.name = name;
			this.id = id;
		}
		
		// Properties
		public UIContextCollection Collection { get { return collection; } }
		
		// Activation/deactivation
		protected virtual void Activate()
		{
			// Activate and Deactivate both return early when the state already matches, so setting
			// IsActive to its current value changes nothing.
			if (isActive)
				return;
			
			// Command bars
			ICommandBarCollection list = CommandBars;
			for (int i = 0; i < list.Count; i++)
			{
				ICommandBar cmdBar = list[i];
				// A visible bar that no active context lists is marked IfExclusiveUIModeCloses; a
				// hidden bar that was not marked Removed is shown again.
				if (cmdBar.Visible)
				{
					if (!ExistsInActive(cmdBar))
						cmdBar.Visibility = Visibility.IfExclusiveUIModeCloses;
				}
				else
					if (cmdBar.Visibility != Visibility.Removed)
						cmdBar.Visible = true;
			}
			
			// Tool windows
			IToolWindowCollection coll = ToolWindows;
			for (int i = 0; i < coll.Count; i++)
			{
				IToolWindow toolWnd = coll[i];
				if (toolWnd.Visible)
				{
					// Tool windows follow the same rule as the command bars above, using the
					// WindowVisibility values.
					if (!ExistsInActive(toolWnd))
						toolWnd.Visibility = WindowVisibility.IfVsIsClosingOrUINotInExclusiveMode;
				}
				else
				{
					if (toolWnd.Visibility != WindowVisibility.Removed)
						ChangeToolWindowVisibility(toolWnd, true);
				}
			}
			
			isActive = true;
		}
		
		protected virtual void Deactivate()
		{
			if (!isActive)
				return;
			
			isActive = false;
			
			// Command bars
			foreach (ICommandBar cmdBar in this.CommandBars)
			{
				// On deactivation, hidden items are marked Removed so a later Activate leaves them
				// hidden; visible items are hidden unless they carry the exclusive-mode mark or
				// another active context lists them.
				if (!cmdBar.Visible)
					cmdBar.Visibility = Visibility.Removed;
				else  if ((cmdBar.Visibility != Visibility.IfExclusiveUIModeCloses) && !ExistsInActive(cmdBar))
					cmdBar.Visible = false;
			}
			
			// Tool windows
			foreach (IToolWindow toolWnd in this.ToolWindows)
			{
				if (!toolWnd.Visible)
					toolWnd.Visibility = WindowVisibility.Removed;
				else if ((toolWnd.Visibility != WindowVisibility.IfVsIsClosingOrUINotInExclusiveMode) && !ExistsInActive(toolWnd))
					ChangeToolWindowVisibility(toolWnd, false);
			}
		}

		protected virtual void ChangeToolWindowVisibility(IToolWindow toolWnd, bool show)
		{
			if (show)
			{
				// Auto-hide windows are shown by setting Visible; the others use ShowNoActivate so
				// the focus stays where it is. Hiding a window always closes it.
				if (toolWnd.AutoHides)
					toolWnd.Visible = true;
				else
					toolWnd.ShowNoActivate();
			}
			else
				toolWnd.Close();
		}

		// IUIContext implementation
		public ICommandBarCollection CommandBars 
		{ 
			get 
			{
				if (commandBars == null)
					commandBars = new CommandBarCollection();
				return commandBars;
			} 
		}

		public IToolWindowCollection ToolWindows 
		{ 
			get 
			{
				if (toolWindows == null)
					toolWindows = new ToolWindowCollection();
				return toolWindows;
			} 
		}
		
		public virtual Guid Id 
		{ 
			get { return id; }
			set { id = value; }
		}

		public virtual bool IsActive 
		{ 
			get { return isActive; }
			set
			{
				if (value)
					Activate();
				else
					Deactivate();
			}
		}

		public string Name { get { return name; } }
		
		/// <summary>
		/// Compares by reference across every active context, which includes this context if it is
		/// itself listed as active. The break only leaves the inner loop, but result stays true
		/// once set.
		/// </summary>
		public virtual bool ExistsInActive(ICommandBar cmdBar)
		{
  			bool result = false;
			IUIContextCollection list = ServiceManager.UIContexts.ActiveContexts;
  			foreach (IUIContext context in list)
  				foreach (ICommandBar cmd in context.CommandBars)
  					if (cmd == cmdBar)
  					{
						result = true;
  						break;
  					}

			return result;
		}
		
		public virtual bool ExistsInActive(IToolWindow toolWnd)
		{
  			bool result = false;
			IUIContextCollection list = ServiceManager.UIContexts.ActiveContexts;
  			foreach (IUIContext context in list)
  				foreach (IToolWindow wnd in context.ToolWindows)
  					if (wnd == toolWnd)
  					{
						result = true;
  						break;
  					}

			return result;
		}
	}
	
	#endregion
	
	#region UIContextCollection
	
	internal class UIContextCollection : CollectionBase, IUIContextCollection
	{
		// Fields
		private UIContextsService uiContextsService;
		
		// UIContextCollection
		public UIContextCollection(UIContextsService uiContextsService)
		{
			this.uiContextsService = uiContextsService;
		}
		
		// Private methods
		private int IndexOf(string contextName)
		{
            int result = -1;
            for (int i = 0; i < Count; i++)
                if (this[i].Name == contextName)
                {
                    result = i;
                    break;
                }
            return result;
		}
		
		// IUIContextCollection implementation
		public int Add(IUIContext context)
		{
			// Duplicate names throw a plain Exception; on success the new index from
			// CollectionBase is returned.
			if (IndexOf(context.Name) > -1)
				throw new Exception(string.Format(CultureInfo.CurrentCulture, "Context {0} already exists.", context.Name));
			return List.Add(context);
		}
		
    	public IUIContext Add(string name, Guid id)
    	{
			if (IndexOf(name) > -1)
				throw new Exception(string.Format(CultureInfo.CurrentCulture, "Context {0} already exists.", name));
			// The service builds the context with this collection as its owner before the context
			// is added.
			IUIContext context = uiContextsService.CreateContext(this, name, id);
			List.Add(context);
			return context;
    	}

		public void Remove(IUIContext context) 
		{
			List.Remove(context);
		}

		public IUIContext this[int index] 
		{ 
			get { return (IUIContext)List[index]; }
		}

		public IUIContext this[string name] 
		{ 
			get 
			{
				// Returns null instead of throwing when no context has the name.
				int i = IndexOf(name);
                if (i > -1)
                    return this[i];
                return null;
			}
		}
	}
	
	#endregion
}
