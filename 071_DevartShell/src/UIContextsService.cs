/*
 * Keeps the shell's named UI contexts and switches them on and off by name, with optional
 * batching. Contexts, with their command bars and tool windows, can be registered before first
 * use: they are held in registeredContexts and turned into the live collection on the first call
 * that needs it, through CheckInit. SetUIContextActive applies a change at once. While
 * SetUIContextChangesSuspense has raised the suspension counter, it records the change in
 * suspendedContextChanges instead, and the release that brings the counter back to zero applies
 * all recorded changes. The innerActivation flag blocks nested calls while a change is being
 * applied.
 */
using System;
using System.Collections;
using Devart.Shell.Studio;
using DevExpress.XtraBars;

namespace Devart.Shell
{
  /// <summary>
  /// Represents UI context service, which gives UI context.
  /// </summary>
  class UIContextsService : IUIContextsService
  {
    /// <summary>
    /// Represents collection of registered contexts.
    /// </summary>
    protected Hashtable registeredContexts = new Hashtable();

    /// <summary>
    /// Represents top bar manager.
    /// </summary>
    protected BarManager barManager;

    /// <summary>
    /// Gets UI contexts collection.
    /// </summary>
    protected UIContextCollection uicontexts;

    /// <summary>
    /// Gets whether service is initialized.
    /// </summary>
    protected bool initialized;

    /// <summary>
    /// Pending states keyed by context; a later request for the same context overwrites the earlier
    /// one, so only the last requested state is applied.
    /// </summary>
    private Hashtable suspendedContextChanges = new Hashtable();
    /// <summary>
    /// Suspension depth: each suspend raises it, each resume lowers it, and it is kept at zero or
    /// above.
    /// </summary>
    private int suspendUIContextChangesCounter = 0;
    /// <summary>
    /// True only while this service is itself setting IsActive; used to ignore calls that come back
    /// in during that time.
    /// </summary>
    private bool innerActivation = false;

    /// <summary>
    /// Initializes service.
    /// </summary>
    protected virtual void Initialize()
    {
      // The live collection is built first because InitializeRegisteredContexts adds to it; the
      // bar manager is taken from the main form when one is available and stays null otherwise.
      uicontexts = CreateUIContextCollection();
      IMainForm mainForm = ServiceManager.GetService<IMainForm>();
      if (mainForm != null)
      {
        barManager = (BarManager)mainForm.BarManager;
      }
      if (registeredContexts != null && registeredContexts.Count > 0)
      {
        InitializeRegisteredContexts();
      }
    }

    internal virtual IUIContext CreateContext(UIContextCollection collection, string name, Guid id)
    {
      return new UIContext(collection, name, id);
    }

    protected virtual UIContextCollection CreateUIContextCollection()
    {
      return new UIContextCollection(this);
    }

    private void CheckInit()
    {
      if (initialized == false)
      {
        // The flag is set before Initialize runs, so a nested call reaching CheckInit during
        // initialization does not start a second one.
        initialized = true;
        Initialize();
      }
    }

    private void InitializeRegisteredContexts()
    {
      foreach (CommandContextInfo info in registeredContexts.Values)
      {
        // Each registered entry becomes one context; bar names and tool window IDs that cannot be
        // resolved at this point are skipped rather than reported.
        IUIContext uiContext = uicontexts.Add(info.Name, info.Id);
        foreach (string barName in info.AttachedBars)
        {
          ICommandBar cmndBar = Devart.Shell.ServiceManager.CommandBars[barName];
          if (cmndBar != null)
          {
            uiContext.CommandBars.Add(cmndBar);
          }
        }
        foreach (Guid toolWindowID in info.AttachedToolWindows)
        {
          IToolWindow toolWindow = Devart.Shell.ServiceManager.Windows.FindToolWindow(toolWindowID);
          if (toolWindow != null)
          {
            uiContext.ToolWindows.Add(toolWindow);
          }
        }
      }
      // The pending table is emptied and released once its contents are in the live collection.
      registeredContexts.Clear();
      registeredContexts = null;
    }

    public IUIContextCollection ActiveContexts
    {
      get
      {
        // A new collection is built on every read, so it is a snapshot: contexts activated or
        // deactivated later do not change it.
        UIContextCollection retVal = new UIContextCollection(this);
        foreach (IUIContext uiContext in Contexts)
        {
          if (uiContext.IsActive == true)
          {
            retVal.Add(uiContext);
          }
        }
        return retVal;
      }
    }

    public IUIContextCollection Contexts
    {
      get
      {
        CheckInit();
        return uicontexts;
      }
    }

    public bool GetUIContextActive(string contextName)
    {
      CheckInit();
      IUIContext context = uicontexts[contextName];
      // An unknown name gives false, the same as an inactive context.
      return context != null && context.IsActive;
    }

    public virtual void SetUIContextActive(string contextName, bool active)
    {
      CheckInit();
      // A null name, or a call made while this service is itself setting IsActive, is ignored.
      if (contextName == null || innerActivation)
      {
        return;
      }
      else
      {
        IUIContext context = uicontexts[contextName];
        if (context != null)
        {
          if (suspendUIContextChangesCounter != 0)
          {
            // Example: while suspended, setting A on and then off leaves A mapped to false, so on
            // release A is only deactivated.
            suspendedContextChanges[context] = active;
          }
          else
          {
            // The flag guards against re-entry in case setting IsActive leads back into this
            // service.
            innerActivation = true;
            try
            {
              context.IsActive = active;
            }
            finally
            {
              innerActivation = false;
            }
          }
        }
      }
    }

    public bool SetUIContextChangesSuspense(bool suspended)
    {
      // Calls made while changes are being applied return false and leave the suspension depth as
      // it is.
      if (innerActivation)
      {
        return false;
      }
      CheckInit();
      if (suspended)
      {
        suspendUIContextChangesCounter++;
      }
      else
      {
        suspendUIContextChangesCounter--;
      }
      // Reaching zero, or going below zero, which is reset to zero, releases the suspension and
      // flushes pending changes; for example, two suspends followed by two resumes flush only on
      // the second resume.
      if (suspendUIContextChangesCounter <= 0)
      {
        suspendUIContextChangesCounter = 0;
        if (barManager != null)
        {
          barManager.BeginUpdate();
        }
        try
        {
          innerActivation = true;
          // Deactivations are applied before activations, both inside one BeginUpdate/EndUpdate
          // pair when a bar manager exists.
          foreach (IUIContext uiContext in suspendedContextChanges.Keys)
          {
            if ((bool)suspendedContextChanges[uiContext] == false)
            {
              uiContext.IsActive = false;
            }
          }
          foreach (IUIContext uiContext in suspendedContextChanges.Keys)
          {
            if ((bool)suspendedContextChanges[uiContext] == true)
            {
              uiContext.IsActive = true;
            }
          }
        }
        finally
        {
          innerActivation = false;
          if (barManager != null)
          {
            barManager.EndUpdate();
          }
        }
        suspendedContextChanges.Clear();
      }
      return true;
    }

    public void RegisterUIContext(string contextName, Guid id)
    {
      // Registering a name that already has an entry, for example one created by the
      // auto-visibility methods with Guid.Empty, only replaces its Id and keeps its attached bars
      // and windows.
      if (registeredContexts[contextName] != null)
      {
        ((CommandContextInfo)registeredContexts[contextName]).Id = id;
      }
      else
      {
        registeredContexts[contextName] = new CommandContextInfo(contextName, id);
      }
    }

    public void SetCommandBarAutoVisibility(string commandBarName, string contextName)
    {
      var ctx = registeredContexts[contextName] as CommandContextInfo;
      if (ctx == null)
      {
        // An entry with Guid.Empty is created when the context has not been registered yet; a
        // later RegisterUIContext call sets its Id.
        registeredContexts[contextName] = ctx = new CommandContextInfo(contextName, Guid.Empty);
      }
      ctx.AttachCommandBar(commandBarName);
    }

    public void SetToolWindowAutoVisibility(Guid toolWindowID, string contextName)
    {
      var ctx = registeredContexts[contextName] as CommandContextInfo;
      if (ctx == null)
      {
        // As for command bars, the entry is created on demand and the tool window ID is attached
        // to it.
        registeredContexts[contextName] = ctx = new CommandContextInfo(contextName, Guid.Empty);
      }
      ctx.AttachToolWindow(toolWindowID);
    }

    public void Unload()
    {
      if (uicontexts != null)
      {
        // Only the live collection is released; the initialized flag stays set.
        uicontexts.Clear();
        uicontexts = null;
      }
    }
  }
}
