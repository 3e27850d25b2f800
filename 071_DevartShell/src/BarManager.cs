/*
 * Groups command bars and tool windows into named UI contexts and shows or hides them as contexts
 * are switched on and off. Setting IsActive on a UIContext runs Activate or Deactivate, which walk
 * that context's bars and windows. Both consult ExistsInActive, which scans every context in
 * ServiceManager.UIContexts.ActiveContexts, so an item that another active context also lists is
 * left as it is. The Visibility value stored on each item carries state from one deactivation to
 * the next activation. UIContextCollection keeps context names unique and creates new contexts
 * through the UIContextsService it was built with.
 */
using System;
using System.Collections;

namespace Devart.Shell
{
	/// <summary>
	/// Typed list of command bars owned by one UIContext; it adds a name lookup to the plain
	/// CollectionBase storage.
	/// </summary>
	internal class CommandBarCollection: CollectionBase, ICommandBarCollection
  {
    public CommandBarCollection()
    {
    }

    #region ICommandBarCollection Members

    public ICommandBar this[int index]
    {
      get
      {
        return (ICommandBar)List[index];
      }
    }

    public void Add(ICommandBar commandBar)
    {
      List.Add(commandBar);
    }

    public void Remove(ICommandBar commandBar)
    {
      List.Remove(commandBar);
    }

    public bool Contains(ICommandBar commandBar)
    {
      return List.Contains(commandBar);
    }

    /// <summary>
    /// Linear scan that returns the index of the first bar whose Name matches exactly, or -1 when
    /// none does.
    /// </summary>
    public int IndexOf(string commandBarName)
    {
      for (int i = 0; i < this.Count; i++)
      {
        if (this[i].Name == commandBarName)
          return i;
      }

      return -1;
    }
    #endregion
  }

	internal class ToolWindowCollection: CollectionBase, IToolWindowCollection
  {
    public ToolWindowCollection()
    {
    }

    #region IToolWindowCollection Members

    public IToolWindow this[int index]
    {
      get
      {
        return (IToolWindow)List[index];
      }
    }

    public void Add(IToolWindow toolWindow)
    {
      List.Add(toolWindow);
    }

    public void Remove(IToolWindow toolWindow)
    {
      List.Remove(toolWindow);
    }

    public bool Contains(IToolWindow toolWindow)
    {
      return List.Contains(toolWindow);
    }

    /// <summary>
    /// Returns the index of the first tool window whose Id equals the given Guid, or -1 when there
    /// is no match.
    /// </summary>
    public int IndexOf(Guid toolWindowID)
    {
      for (int i = 0; i < this.Count; i++)
      {
        if (this[i].Id == toolWindowID)
          return i;
      }

      return -1;
    }
    #endregion
  }

	internal partial class UIContext: IUIContext
  {
    private string name;
    private Guid id;
    /// <summary>
    /// Created on first read of CommandBars, so a context that never touches its bars allocates no
    /// list.
    /// </summary>
    private CommandBarCollection commandBars;
    private ToolWindowCollection toolWindows;
    private UIContextCollection collection;
    /// <summary>
    /// Guards Activate and Deactivate, so setting IsActive to its current value does nothing.
    /// </summary>
    private bool isActive;   

    public UIContext(UIContextCollection collection, string name, Guid id)
		{
      this.collection = collection;
      this.name = name;
      this.id = id;
    }

    #region IUiContext Members

    public UIContextCollection Collection 
    { 
      get { return this.collection; }
    }

    /// <summary>
    /// A visible bar that no active context lists gets Visibility set to Removed. An invisible bar
    /// is shown again unless Deactivate marked it Hidden, meaning it was already invisible when its
    /// context went inactive. Tool windows follow the same pattern with the two visibility values
    /// swapped.
    /// </summary>
    protected virtual void Activate()
    {
      if (isActive)
        return;

      // resore command bars
      ICommandBarCollection commandBarCollection = this.CommandBars;
      for (int i = 0; i < commandBarCollection.Count; i++)
      {
        ICommandBar commandBar = commandBarCollection[i];
        if (commandBar.Visible)
        {
          if (!ExistsInActive(commandBar))
          {
            commandBar.Visibility = Visibility.Removed;
          }
        }
        else if (commandBar.Visibility != Visibility.Hidden)
        {
          commandBar.Visible = true;
        }
      }

      // restore tool windows
      IToolWindowCollection toolWindowCollection = this.ToolWindows;
      for (int i = 0; i < toolWindowCollection.Count; i++)
      {
        IToolWindow toolWindow = toolWindowCollection[i];
        if (toolWindow.Visible)
        {
          if (!ExistsInActive(toolWindow))
          {
            toolWindow.Visibility = WindowVisibility.Hidden;
          }
        }
        else if (toolWindow.Visibility != WindowVisibility.Removed)
        {
          ChangeToolWindowVisibility(toolWindow, true);
        }
      }

      // The flag is set only after both loops, so the ExistsInActive checks above run before this
      // context is marked active.
      this.isActive = true;
    }

    /// <summary>
    /// Hides each visible item that no active context lists and skips items whose Visibility
    /// already holds the marker set in Activate. Each item that is already invisible is marked, so
    /// the next Activate does not show it again.
    /// </summary>
    protected virtual void Deactivate()
    {
      if (!isActive)
        return;

      // Cleared before the loops, so the ExistsInActive checks below run after this context is
      // marked inactive.
      this.isActive = false;

      // process command bars
      foreach (ICommandBar item in this.CommandBars)
      {
        if (item.Visible)
        {
          if (item.Visibility == Visibility.Removed)
            continue;

          if (!ExistsInActive(item))
            item.Visible = false;
        }
        else
        {
          item.Visibility = Visibility.Hidden;
        }
      }

      // process tool windows
      foreach (IToolWindow item in this.ToolWindows)
      {
        if (item.Visible)
        {
          if (item.Visibility == WindowVisibility.Hidden)
            continue;

          if (!ExistsInActive(item))
            ChangeToolWindowVisibility(item, false);
        }
        else
        {
          item.Visibility = WindowVisibility.Removed;
        }
      }
    }

    /// <summary>
    /// Showing an auto-hide window sets Visible, while any other window goes through
    /// ShowNoActivate. Hiding always closes the window.
    /// </summary>
    protected virtual void ChangeToolWindowVisibility(IToolWindow toolWnd, bool show)
    {
      if (show)
      {
        if (toolWnd.AutoHides)
          toolWnd.Visible = true;
        else
          toolWnd.ShowNoActivate();
      }
      else
      {
        toolWnd.Close();
      }
    }

    public ICommandBarCollection CommandBars
    {
      get
      {
        if (this.commandBars == null)
          this.commandBars = new CommandBarCollection();
        return commandBars;
      }
    }

    public IToolWindowCollection ToolWindows
    {
      get
      {
        if (this.toolWindows == null)
          this.toolWindows = new ToolWindowCollection();
        return this.toolWindows;
      }
    }

    public virtual Guid Id
    {
      get
      {
        return this.id;
      }
      set
      {
        this.id = value;
      }
    }

    /// <summary>
    /// Writing true calls Activate and writing false calls Deactivate; both return at once if the
    /// state is already the requested one.
    /// </summary>
    public virtual bool IsActive
    {
      get
      {
        return isActive;
      }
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
      get
      {
        return name;
      }
    }
    #endregion

    /// <summary>
    /// Reference comparison across all active contexts; the break only leaves the inner loop, so
    /// the outer scan continues after a match.
    /// </summary>
    public static bool ExistsInActive(ICommandBar cmdBar)
    {
      bool found = false;
      foreach (IUIContext context in ServiceManager.UIContexts.ActiveContexts)
      {
        foreach (ICommandBar item in context.CommandBars)
        {
          if (item == cmdBar)
          {
            found = true;
            break;
          }
        }
      }

      return found;
    }

    public static bool ExistsInActive(IToolWindow toolWnd)
    {
      bool found = false;
      foreach (IUIContext context in ServiceManager.UIContexts.ActiveContexts)
      {
        foreach (IToolWindow item in context.ToolWindows)
        {
          if (item == toolWnd)
          {
            found = true;
            break;
          }
        }
      }

      return found;
    }
  }


	/// <summary>
	/// Holds UI contexts whose names are unique within the collection.
	/// </summary>
	internal class UIContextCollection : CollectionBase, IUIContextCollection
	{
    private UIContextsService uiContextsService;
    public UIContextCollection(UIContextsService uiContextsService)
    {
      this.uiContextsService = uiContextsService;
    }

    /// <summary>
    /// Exact, case-sensitive name match; returns -1 when the name is absent.
    /// </summary>
    private int IndexOf(string contextName)
    {
      int result = -1;
      for (int i = 0; i < this.Count; i++)
      {
        if (this[i].Name == contextName)
        {
          result = i;
          break;
        }
      }
      return result;
    }

    #region IUIContextCollection Members

    /// <summary>
    /// Throws if a context with the same name already exists, otherwise returns the list position
    /// of the new entry.
    /// </summary>
    public int Add(IUIContext context)
    {
      if (IndexOf(context.Name) > -1)
        throw new Exception(string.Format(System.Globalization.CultureInfo.CurrentCulture, 
          "Context {0} already exists.", context.Name));
      return List.Add(context);
    }

    /// <summary>
    /// Checks for a duplicate name before asking the service to build the context, so no context is
    /// created when the name is taken.
    /// </summary>
    public IUIContext Add(string name, Guid id)
    {
      if (IndexOf(name) > -1)
        throw new Exception(string.Format(System.Globalization.CultureInfo.CurrentCulture,
          "Context {0} already exists.", name));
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
      get
      {
        return ((IUIContext)(List[index]));
      }
    }

    /// <summary>
    /// Returns null for an unknown name instead of throwing.
    /// </summary>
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
    #endregion
  }
}
