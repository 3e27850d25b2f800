/*
 * Builds F1 context help from the active windows. HelpContext holds keywords, subcontexts and a
 * priority, and marks itself dirty when the priority changes or when either collection is changed
 * through its interface members. HelpServiceBase rebuilds a list of contexts from the active tool
 * window and document window whenever a window or view changes. When the F1Help command runs,
 * dirty contexts are updated and a flat keyword list sorted by priority is rebuilt. The best F1
 * keyword is then passed to ShowHelpFromF1Keyword, which does nothing unless a subclass overrides
 * it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Devart.Shell.Common;
using System.ComponentModel.Composition;
using System.Windows.Forms;

namespace Devart.Shell
{
  internal class HelpContext : IHelpContext
  {
    public HelpContext()
    {
    }

    private List<HelpKeyword> keywords;

    public IList<HelpKeyword> Keywords
    {
      get
      {  
        // The collection is created lazily as a KeywordCollection, so edits made through the
        // returned IList mark this context dirty.
        if (keywords == null)
          keywords = new KeywordCollection(this);

        return keywords;
      }
    }

    private List<IHelpContext> subContexts;
    public bool HasSubContexts
    {
      // Checks the field directly, so asking does not create an empty collection the way
      // SubContexts does.
      get { return subContexts != null && subContexts.Count > 0; }
    }

    public IList<IHelpContext> SubContexts
    {
      get 
      {
        if (subContexts == null)
          subContexts = new SubContextCollection(this);

        return subContexts; 
      }
    }

    private bool isDirty = false;
    
    public bool IsDirty
    {
      get { return isDirty; }
      set { isDirty = value; }
    }

    private HelpContextPriority priority;
    
    public HelpContextPriority Priority
    {
      get { return priority; }
      set 
      { 
        // Only a real change sets the dirty flag; assigning the current value leaves it alone.
        if (priority != value)
        {
          priority = value;
          isDirty = true;
        }
      }
    }


    /// <summary>
    /// Handlers of Updated still see IsDirty as true, because the flag is cleared only after they
    /// run.
    /// </summary>
    public void Update()
    {
      if (Updated != null)
        Updated(this, EventArgs.Empty);

      IsDirty = false;
    }

    public event EventHandler Updated;

  }
  /// <summary>
  /// Only the explicit interface members mark the owner dirty; calls made on the
  /// List&lt;HelpKeyword&gt; type itself bypass them.
  /// </summary>
  internal class KeywordCollection : List<HelpKeyword>, IList<HelpKeyword>, ICollection<HelpKeyword>
  {
    private IHelpContext ownerCtx;

    public KeywordCollection(HelpContext context)
    {
      this.ownerCtx = context;
    }

    void System.Collections.Generic.IList<HelpKeyword>.Insert(int index, HelpKeyword item)
    {
      base.Insert(index, item);
      this.ownerCtx.IsDirty = true;
    }

    void System.Collections.Generic.IList<HelpKeyword>.RemoveAt(int index)
    {
      // On the class type this resolves to List<T>.RemoveAt, not the explicit member, so it does
      // not recurse.
      this.RemoveAt(index);
      this.ownerCtx.IsDirty = true;
    }

    HelpKeyword System.Collections.Generic.IList<HelpKeyword>.this[int index]
    {
      get
      {
        return base[index];
      }
      set
      {
        base[index] = value;
        this.ownerCtx.IsDirty = true;
      }
    }

    void System.Collections.Generic.ICollection<HelpKeyword>.Add(HelpKeyword item)
    {
      base.Add(item);
      this.ownerCtx.IsDirty = true;
    }

    void System.Collections.Generic.ICollection<HelpKeyword>.Clear()
    {
      this.Clear();
      this.ownerCtx.IsDirty = true;
    }

    bool System.Collections.Generic.ICollection<HelpKeyword>.Remove(HelpKeyword item)
    {
      bool removed = base.Remove(item);
      // The owner is marked dirty even when the item was not found and removed is false.
      this.ownerCtx.IsDirty = true;
      return removed;
    }
  }

  /// <summary>
  /// Mirrors KeywordCollection for subcontexts: edits through the interface members mark the parent
  /// context dirty.
  /// </summary>
  internal class SubContextCollection : List<IHelpContext>, IList<IHelpContext>, ICollection<IHelpContext>
  {
    private IHelpContext ctx;

    public SubContextCollection(IHelpContext parentContext)
    {
      this.ctx = parentContext;
    }

    void System.Collections.Generic.IList<IHelpContext>.Insert(int index, IHelpContext item)
    {
      base.Insert(index, item);
      this.ctx.IsDirty = true;
    }

    void System.Collections.Generic.IList<IHelpContext>.RemoveAt(int index)
    {
      this.RemoveAt(index);
      this.ctx.IsDirty = true;
    }

    IHelpContext System.Collections.Generic.IList<IHelpContext>.this[int index]
    {
      get
      {
        return base[index];
      }
      set
      {
        base[index] = value;
        this.ctx.IsDirty = true;
      }
    }

    void System.Collections.Generic.ICollection<IHelpContext>.Add(IHelpContext item)
    {
      base.Add(item);
      this.ctx.IsDirty = true;
    }

    void System.Collections.Generic.ICollection<IHelpContext>.Clear()
    {
      this.Clear();
      this.ctx.IsDirty = true;
    }

    bool System.Collections.Generic.ICollection<IHelpContext>.Remove(IHelpContext item)
    {
      bool removed = base.Remove(item);
      this.ctx.IsDirty = true;
      return removed;
    }
  }

  public class HelpServiceBase : IHelpService
  {
    List<IHelpContext> helpContextList = new List<IHelpContext>();

    List<KeyValuePair<HelpContextPriority, HelpKeyword>> helpKeywordList;

    IWindowService winMgr;

    /// <summary>
    /// If ServiceManager.Windows is null, no window events are subscribed and winMgr stays null.
    /// </summary>
    public HelpServiceBase()
    {
      winMgr = ServiceManager.Windows;
      if (winMgr != null)
      {
        winMgr.WindowActivated += winMgr_WindowChanged;
        winMgr.WindowDeactivated += winMgr_WindowDeactivated;
        winMgr.WindowActiveViewChanged += winMgr_ActiveViewChanged;
      }

      if (ServiceManager.Shell is ICommandTarget)
      {
        ICommandTarget commandTarget = ServiceManager.Shell as ICommandTarget;
        commandTarget.RegisterCommandHandlers("F1Help", "Standard", 
          new CommandHandler(OnContextHelpCommand), 
          new CommandHandler(OnUpdateContextHelpCommand));
      }
    }

    public virtual void AddKeywordMap(Hashtable keywordTable)
    {
    }

    public virtual void AddWebKeywordMap(Dictionary<string, string> keywordTable)
    {
    }

    public IHelpContext CreateEmptyHelpContext()
    {
      // Setting Priority from the default 0 to 100 also marks the new context dirty.
      return new HelpContext() { Priority = (HelpContextPriority)100};
    }

    public virtual void ShowHelpFromF1Keyword(string keyword)
    {
    }

    public virtual void ShowHelpFromKeyword(string keyword)
    {
    }

    public virtual void ShowHelpFromUrl(string url)
    {
    }

    public virtual string GetUrlFromKeyword(string keyword)
    {
      return null;
    }

    public void Load()
    {
    }

    public virtual void Unload()
    {
      // Unsubscribes from whatever ServiceManager.Windows returns now.
      winMgr = ServiceManager.Windows;
      if (winMgr != null)
      {
        winMgr.WindowActivated -= winMgr_WindowChanged;
        winMgr.WindowDeactivated -= winMgr_WindowDeactivated;
        winMgr.WindowActiveViewChanged -= winMgr_ActiveViewChanged;
      }
    }

    protected virtual bool ShowF1ContextHelp()
    {
      // The keyword list is rebuilt only when some context in the tree was dirty; otherwise the
      // list from the previous call is reused.
      if (UpdateHelpContextHierarchy(helpContextList))
        CreateHelpKeywordHierarchy(null);
        

      // The list is sorted ascending, so scanning from the end finds the highest priority first.
      // For example, a tool window at 900 wins over a document at 500. Returns false when no F1
      // keyword exists.
      for (int i = helpKeywordList.Count - 1; i >= 0; i--)
      {
        if (helpKeywordList[i].Value.Usage == HelpKeywordUsage.F1Keyword)
        {
          ShowHelpFromF1Keyword(helpKeywordList[i].Value.Value);
          return true;
        }
      }

      return false;
    }

    private void GenerateHelpContextList()
    {
      // Contexts leaving the list are reset to 0, which marks them dirty if their priority
      // changes.
      foreach (IHelpContext ctx in helpContextList)
        ctx.Priority = 0;

      helpContextList.Clear();
      IToolWindow toolWindow = winMgr.ActiveWindow as IToolWindow;
      if (toolWindow != null)
      {
        // A tool window without keywords gets a fresh context at 900 holding only the HelpContents
        // F1 keyword.
        if (toolWindow.HelpContext != null && toolWindow.HelpContext.Keywords.Count > 0)
        {
          toolWindow.HelpContext.Priority = (HelpContextPriority)900;
          helpContextList.Add(toolWindow.HelpContext);
        }
        else
        {
          IHelpService svc = ServiceManager.Help;
          if (svc != null)
          {
            IHelpContext ctx = svc.CreateEmptyHelpContext();
            ctx.Keywords.Add(new HelpKeyword(CommonHelpKeywords.HelpContents, HelpKeywordUsage.F1Keyword));
            ctx.Priority = (HelpContextPriority)900;
            helpContextList.Add(ctx);
          }
        }
      }

      // The document context is added after the tool window's, at the lower priority 500.
      IDocumentWindow docWnd = winMgr.ActiveDocumentWindow as IDocumentWindow;
      if (docWnd != null && docWnd.HelpContext != null)
      {
        docWnd.HelpContext.Priority = (HelpContextPriority)500;
        helpContextList.Add(docWnd.HelpContext);
      }
    }

    /// <summary>
    /// Because |= on bools does not short-circuit, every dirty context at every depth is updated.
    /// The result is true if any of them was dirty.
    /// </summary>
    private bool UpdateHelpContextHierarchy(IList<IHelpContext> hierarchy)
    {
      bool result = false;
      foreach (IHelpContext ctx in hierarchy)
      {
        if (ctx.IsDirty)
        {
          result = true;
          ctx.Update();
        }

        if (ctx.HasSubContexts)
          result |= UpdateHelpContextHierarchy(ctx.SubContexts);
      }

      return result;
    }

    private void CreateHelpKeywordHierarchy(IHelpContext parentContext)
    {
      // The first call allocates the list, a top-level call (null parent) clears it, and recursive
      // calls append to it.
      if (helpKeywordList == null)
        helpKeywordList = new List<KeyValuePair<HelpContextPriority, HelpKeyword>>();
      else if (parentContext == null)
        helpKeywordList.Clear();

      IList<IHelpContext> list = (parentContext != null) ? parentContext.SubContexts : helpContextList;
      foreach (IHelpContext ctx in list)
      {
        for (int i = 0; i < ctx.Keywords.Count; i++)
        {
          HelpContextPriority priority;
          // A subcontext with priority 0 takes its direct parent's priority, so a child at 0 under
          // a 500 document gets 500. The inheritance goes one level only, while top-level contexts
          // keep their own value even when it is 0.
          if (ctx.Priority != (HelpContextPriority)0 || parentContext == null)
            priority = ctx.Priority;
          else
            priority = parentContext.Priority;

          helpKeywordList.Add(new KeyValuePair<HelpContextPriority, HelpKeyword>(priority, ctx.Keywords[i]));
        }

        if (ctx.HasSubContexts)
          CreateHelpKeywordHierarchy(ctx);
      }

      // The list is sorted once, after the top-level call has collected every level.
      if (parentContext == null)
        helpKeywordList.Sort(delegate(KeyValuePair<HelpContextPriority, HelpKeyword> a, KeyValuePair<HelpContextPriority, HelpKeyword> b)
        {
          // Orders ascending by priority, then by Usage; List.Sort is not stable, so fully equal
          // pairs may swap.
          int result = a.Key - b.Key;
          if (result == 0)
            result = a.Value.Usage - b.Value.Usage;

          return result;
        });
    }

    #region Event Handlers

    void winMgr_WindowDeactivated(IWindow wnd)
    {
      // Each window event rebuilds the context list from the currently active windows.
      GenerateHelpContextList();
    }

    void winMgr_WindowChanged(IWindow wnd)
    {
      GenerateHelpContextList();
    }

    void winMgr_ActiveViewChanged(IDocumentWindow window, IDocumentView newView, IDocumentView oldView)
    {
      GenerateHelpContextList();
    }

    void OnContextHelpCommand(ICommand cmd, ref CommandStatus status, object param)
    {
      ShowF1ContextHelp();
    }

    void OnUpdateContextHelpCommand(ICommand cmd, ref CommandStatus status, object param)
    {
      // With no contexts the command is hidden; otherwise it is enabled and status is left
      // unchanged.
      if (this.helpContextList.Count == 0)
      {
        status = CommandStatus.Invisible;
        return;
      }

      cmd.Enabled = true;
    }

    #endregion
  }
}
