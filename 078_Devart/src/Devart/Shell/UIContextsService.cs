/*
 * The service keeps the shell's UI contexts: named groups of command bars and tool windows, each
 * with an id, that are switched on and off together. Registrations and attachments are gathered as
 * CommandContextInfo records in registeredContexts. The first access through CheckInit builds the
 * live UIContextCollection and turns each record into a context, skipping bar names and tool
 * window ids that do not resolve. Activation changes can be suspended with a nesting counter and
 * are replayed once it drops back to zero. The cacheable subclass writes the records to a stream
 * and can rebuild contexts from one.
 */
using System.Collections.Generic;
namespace Devart.Shell
{
  using System;
  using System.Collections;
  using Devart.Shell.Utils;
  using IOStream = System.IO.Stream;

  using DevExpress.XtraBars;

  #region CommandContextInfo
  /// <summary>
  /// Registration record for one context; attaching the same bar name or tool window id twice keeps
  /// a single entry.
  /// </summary>
  sealed class CommandContextInfo
  {
    public string Name;
    public Guid Id;
    public ArrayList AttachedBars;
    public ArrayList AttachedToolWindows;

    public CommandContextInfo(string name, Guid id)
    {
      Name = name;
      Id = id;
      AttachedBars = new ArrayList();
      AttachedToolWindows = new ArrayList();
    }

    public void AttachCommandBar(string name)
    {
      if (AttachedBars.Contains(name))
        return;

      AttachedBars.Add(name);
    }

    public void AttachToolWindow(Guid id)
    {
      if (AttachedToolWindows.Contains(id))
        return;

      AttachedToolWindows.Add(id);
    }
  }
  #endregion

  class UIContextsService : IUIContextsService
  {
    protected BarManager barManager;

    protected UIContextCollection uicontexts;
    /// <summary>
    /// CheckInit or LoadFromCache sets this flag before Initialize runs.
    /// </summary>
    protected bool initialized = false;
    protected Hashtable registeredContexts = new Hashtable();

    /// <summary>
    /// Pending activation per context while changes are suspended; a later request for the same
    /// context overwrites an earlier one.
    /// </summary>
    private Hashtable suspendedContextChanges = new Hashtable();
    private int suspendUIContextChangesCounter = 0;
    /// <summary>
    /// True while this service itself is changing IsActive; requests that arrive meanwhile are
    /// ignored rather than applied recursively.
    /// </summary>
    private bool innerActivation = false;

    protected virtual void Initialize()
    {
      uicontexts = CreateUIContextCollection();

      // The bar manager is optional; without it, suspended changes are replayed without batching
      // bar updates.
      if (ServiceManager.Globals.GetVariableExists("BarManager"))
        barManager = (BarManager)ServiceManager.Globals["BarManager"];

      if (registeredContexts != null && registeredContexts.Count > 0)
        InitializeRegisteredContexts();
    }

    virtual internal IUIContext CreateContext(UIContextCollection collection, string name, Guid id)
    {
      return new UIContext(collection, name, id);
    }

    virtual protected UIContextCollection CreateUIContextCollection()
    {
      return new UIContextCollection(this);
    }

    void CheckInit()
    {
      if (!initialized)
      {
        // The flag is set before Initialize so that a call back into Contexts during
        // initialization does not start it again.
        initialized = true;
        Initialize();
      }
    }

    /// <summary>
    /// Names and ids that do not resolve are skipped. The table is kept for SaveToCache, which
    /// consumes it; registrations belong before the first call that reaches CheckInit.
    /// </summary>
    private void InitializeRegisteredContexts()
    {
         foreach (CommandContextInfo ctx in registeredContexts.Values)
      {
        IUIContext context = uicontexts.Add(ctx.Name, ctx.Id);
        foreach (string barName in ctx.AttachedBars)
        {
          ICommandBar bar = ServiceManager.CommandBars[barName];
          if (bar != null)
            context.CommandBars.Add(bar);
        }

        foreach (Guid id in ctx.AttachedToolWindows)
        {
          IToolWindow window = ServiceManager.Windows.FindToolWindow(id);
          if (window != null)
            context.ToolWindows.Add(window);
        }
      }
    }

    #region IUIContextsService members
    public IUIContextCollection ActiveContexts
    {
      get
      {
        // Each call builds a new collection that holds only the contexts active at that moment.
        UIContextCollection actvCtx = new UIContextCollection(this);
        foreach (IUIContext uicontext in Contexts)
          if (uicontext.IsActive)
            actvCtx.Add(uicontext);
        return actvCtx;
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
      // An unknown name reports false.
      return context != null && context.IsActive;
    }

    public virtual void SetUIContextActive(string contextName, bool active)
    {
      CheckInit();
      // A null name is ignored, and so is a request made while an activation is already running.
      if (contextName == null || innerActivation)
        return;

      IUIContext context = uicontexts[contextName];
      if (context != null)
      {
        if (suspendUIContextChangesCounter == 0)
        {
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
        else
        {
          // While changes are suspended nothing happens yet; the last requested state is stored
          // and applied on resume.
          suspendedContextChanges[context] = active;
        }
      }
    }

    public void SetUIContextChangesSuspense(bool suspended)
    {
      if (innerActivation)
        return;

      if (suspended)
        suspendUIContextChangesCounter++;
      else
        suspendUIContextChangesCounter--;

      // Two suspend calls raise the counter to 2 and SetUIContextActive stores A as active. The
      // first resume drops the counter to 1 and does nothing; the second drops it to 0 and
      // activates A. A resume without a matching suspend is clamped to 0 and replays at once.
      if (suspendUIContextChangesCounter <= 0)
      {
        suspendUIContextChangesCounter = 0;
        if (barManager != null) barManager.BeginUpdate();
        innerActivation = true;
        try
        {
          // Deactivations are applied before activations, all inside one bar manager update.
          foreach (IUIContext context in suspendedContextChanges.Keys)
            if (!(bool)suspendedContextChanges[context])
              context.IsActive = false;
          foreach (IUIContext context in suspendedContextChanges.Keys)
            if ((bool)suspendedContextChanges[context])
              context.IsActive = true;
        }
        finally
        {
          innerActivation = false;
          if (barManager != null) barManager.EndUpdate();
        }
        suspendedContextChanges.Clear();
      }
    }

    public void RegisterUIContext(string contextName, Guid id)
    {
      // Registering a known name again only replaces its id and keeps the bars and tool windows
      // already attached.
      if (registeredContexts[contextName] != null)
        ((CommandContextInfo)registeredContexts[contextName]).Id = id;
      else
        registeredContexts[contextName] = new CommandContextInfo(contextName, id);
    }

    public void SetCommandBarAutoVisibility(string commandBarName, string contextName)
    {
      CommandContextInfo ctxInfo = registeredContexts[contextName] as CommandContextInfo;
      // Attaching to a name that is not yet registered creates its record, and a later
      // RegisterUIContext sets the id.
      if (ctxInfo == null)
        registeredContexts[contextName] = ctxInfo = new CommandContextInfo(contextName, Guid.Empty);

      ctxInfo.AttachCommandBar(commandBarName);
    }

    public void SetToolWindowAutoVisibility(Guid toolWindowID, string contextName)
    {
      CommandContextInfo ctxInfo = registeredContexts[contextName] as CommandContextInfo;
      if (ctxInfo == null)
        registeredContexts[contextName] = ctxInfo = new CommandContextInfo(contextName, Guid.Empty);

      ctxInfo.AttachToolWindow(toolWindowID);
    }
    #endregion

    #region IService members
    public void Unload()
    {
      if (uicontexts != null)
      {
        uicontexts.Clear();
        uicontexts = null;
      }
    }
    #endregion
  }

  internal class UIContextsServiceCacheable : UIContextsService, ICacheable
  {
    #region ICacheable members

    /// <summary>
    /// The stream holds a context count, then for each context its name, id, a bar count with bar
    /// names, and a tool window count with ids, in the order SaveToCache writes them; bars and
    /// windows that do not resolve are skipped.
    /// </summary>
    public virtual void LoadFromCache(IOStream stream)
    {
      if (!initialized)
      {
        // This is the same lazy initialization as CheckInit, so contexts registered in memory are
        // added before the cached ones.
        initialized = true;
        Initialize();
      }

      int cnt = StreamHelper.ReadInt(stream);
      for (int i = 0; i < cnt; i++)
      {
        string str = StreamHelper.ReadString(stream);
        Guid id = StreamHelper.ReadGuid(stream);
        IUIContext default_ctx = uicontexts.Add(str, id);
        int bar_cnt = StreamHelper.ReadInt(stream);
        for (int j = 0; j < bar_cnt; j++)
        {
          string barName = StreamHelper.ReadString(stream);
          ICommandBar bar = ServiceManager.CommandBars[barName];
          if (bar != null)
            default_ctx.CommandBars.Add(bar);
        }

        bar_cnt = StreamHelper.ReadInt(stream);
        for (int j = 0; j < bar_cnt; j++)
        {
          Guid tool_id = StreamHelper.ReadGuid(stream);
          IToolWindow window = ServiceManager.Windows.FindToolWindow(tool_id);
          if (window != null)
            default_ctx.ToolWindows.Add(window);
        }
      }
    }

    public virtual void SaveToCache(IOStream stream)
    {
      foreach (string contextName in registeredContexts.Keys)
      {
        CommandContextInfo info = registeredContexts[contextName] as CommandContextInfo;
        // Bar names missing from the command bar table are dropped before writing, and walking
        // backwards keeps RemoveAt from shifting entries not yet visited.
        for (int i = info.AttachedBars.Count - 1; i >= 0; i--)
          if (!((CommandBarService)ServiceManager.CommandBars).ExistsInCommandBarTable((string)info.AttachedBars[i]))
            info.AttachedBars.RemoveAt(i);
      }

      ICollection list = registeredContexts.Values;

      StreamHelper.WriteInt(stream, list.Count);

      foreach (CommandContextInfo inf in list)
      {
        StreamHelper.WriteString(stream, inf.Name);
        StreamHelper.WriteGuid(stream, inf.Id);

        StreamHelper.WriteInt(stream, inf.AttachedBars.Count);
        foreach (string bar in inf.AttachedBars)
          StreamHelper.WriteString(stream, bar);

        StreamHelper.WriteInt(stream, inf.AttachedToolWindows.Count);
        foreach (Guid toolWnd in inf.AttachedToolWindows)
          StreamHelper.WriteGuid(stream, toolWnd);
      }

      // The registration table is cleared and released once it has been written.
      registeredContexts.Clear();
      registeredContexts = null;
    }

    public void DiscardLoadedData()
    {
    }

    #endregion
  }
}
