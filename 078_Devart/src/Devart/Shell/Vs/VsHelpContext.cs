/*
 * Adapts an IDE IVsUserContext to IHelpContext. VsHelpContext forwards the dirty flag, priority
 * and updates to the IDE context and creates two list wrappers on first use. VsKeywordCollection
 * mirrors each keyword change as a "keyword" attribute on the context and marks it dirty.
 * VsSubContextCollection registers child contexts with the parent and stores the cookie and parent
 * in each child, so a later priority change can re-register it. Updated advises IDE updates only
 * while it has subscribers.
 */
using System;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using System.Runtime.InteropServices;
using System.Collections.Generic;

namespace Devart.Shell.Vs
{
  internal class VsHelpContext : IHelpContext, IDisposable, IVsUserContextUpdate
  {
    /// <summary>
    /// Set by VsSubContextCollection when this context is added as a child; the Priority setter
    /// uses it to re-register.
    /// </summary>
    IVsUserContext parentUserContext;
    IVsUserContext userContext;

    List<HelpKeyword> keywords;
    List<IHelpContext> subcontexts;

    HelpContextPriority priority;
    bool prioritySet;
    /// <summary>
    /// Cookie returned by AddSubcontext and needed by RemoveSubcontext; 0 while not attached.
    /// </summary>
    uint subContextCookie;

    EventHandler updatedEventHandler;
    /// <summary>
    /// Nonzero only while advised, so AdviseUpdate runs once for any number of subscribers.
    /// </summary>
    uint updateEventCookie;

    /// <summary>
    /// Every member calls into userContext, so null is rejected at construction.
    /// </summary>
    public VsHelpContext(IVsUserContext userContext)
    {
      if (userContext == null)
        throw new ArgumentNullException("userContext");
      this.userContext = userContext;
    }

    #region Implementation

    /// <summary>
    /// Releases the COM reference passed to the constructor, so callers hand this object their
    /// reference; afterwards userContext is null.
    /// </summary>
    public void Dispose()
    {
      if (userContext != null)
      {
        // The IDE update advise is undone before the context is released.
        if (updateEventCookie != 0)
          userContext.UnadviseUpdate(updateEventCookie);
        Marshal.ReleaseComObject(userContext);
        updateEventCookie = 0;
        userContext = null;
      }
    }

    public IVsUserContext ParentUserContext
    {
      get { return parentUserContext; }
      set { parentUserContext = value; }
    }

    public IVsUserContext UserContext
    {
      get { return userContext; }
    }

    public uint Cookie
    {
      get { return subContextCookie; }
      set { subContextCookie = value; }
    }

    #endregion

    #region IHelpContext Members

    /// <summary>
    /// Any positive value from the IDE counts as dirty; the setter sends 1 or 0.
    /// </summary>
    public bool IsDirty
    {
      get
      {
        int dirty;
        userContext.IsDirty(out dirty);
        return dirty > 0;
      }
      set
      {
        userContext.SetDirty(value ? 1 : 0);
      }
    }

    /// <summary>
    /// Starts empty even if the IDE context already holds attributes, because the wrapper only
    /// records changes made through it.
    /// </summary>
    public IList<HelpKeyword> Keywords
    {
      get
      { 
        if (keywords == null)
          keywords = new VsKeywordCollection(userContext);        
        return keywords;
      }
    }

    /// <summary>
    /// Looks only at the local list and returns false until SubContexts has been used to add items;
    /// it does not ask the IDE.
    /// </summary>
    public bool HasSubContexts
    {
      get { return subcontexts != null && subcontexts.Count > 0; }
    }

    public IList<IHelpContext> SubContexts
    {
      get
      {
        if (subcontexts == null)
          subcontexts = new VsSubContextCollection(userContext);
        return subcontexts;
      }
    }

    public HelpContextPriority Priority
    {
      get
      {
        // Until a value is set, the cache is refreshed from the IDE on every read, so the setter
        // compares against the last value read or set.
        if (!prioritySet)
        {
          int priority;
          userContext.GetPriority(out priority);
          this.priority = (HelpContextPriority)priority;
        }
        return this.priority;
      }
      // The value is marked as set even when unchanged. When a new value differs and the context
      // has a parent, it is removed with the old cookie and added again with the new priority,
      // replacing subContextCookie.
      set
      {
        prioritySet = true;
        if (this.priority != value)
        {
          this.priority = value;
          if (parentUserContext != null)
          {
            parentUserContext.RemoveSubcontext(subContextCookie);
            parentUserContext.AddSubcontext(userContext, (int)this.priority, out subContextCookie);
          }
        }
      }
    }

    public void Update()
    {
      userContext.Update();
    }

    /// <summary>
    /// The first subscriber advises the IDE, and removing the last one unadvises and resets the
    /// cookie.
    /// </summary>
    public event EventHandler Updated
    {
      add 
      {
        updatedEventHandler += value;
        if (updateEventCookie == 0)
          userContext.AdviseUpdate(this, out updateEventCookie);
      }
      remove 
      {
        updatedEventHandler -= value;
        if (updatedEventHandler == null && updateEventCookie != 0)
        {
          userContext.UnadviseUpdate(updateEventCookie);
          updateEventCookie = 0;
        }
      }
    }

    #endregion

    #region IVsUserContextUpdate Members

    /// <summary>
    /// IDE callback that raises Updated with this object as sender, ignoring the context and cookie
    /// arguments; it always returns S_OK.
    /// </summary>
    public int UpdateUserContext(IVsUserContext pCtx, uint dwCookie)
    {
      if (updatedEventHandler != null)
        updatedEventHandler(this, EventArgs.Empty);
      return VSConstants.S_OK;
    }

    #endregion
  }

  /// <summary>
  /// Only calls made through IList&lt;HelpKeyword&gt; or ICollection&lt;HelpKeyword&gt; reach the
  /// IDE; the public List methods called directly on this class change only the local list.
  /// </summary>
  internal class VsKeywordCollection : List<HelpKeyword>, IList<HelpKeyword>
  {
    IVsUserContext context;

    public VsKeywordCollection(IVsUserContext context)
    {
      this.context = context;
    }

    /// <summary>
    /// F1Label keywords are added with LookupF1 usage and all others with Lookup; every change
    /// marks the context dirty.
    /// </summary>
    void AddAttribute(HelpKeyword item)
    {
      VSUSERCONTEXTATTRIBUTEUSAGE usage;
      if (item.Usage == HelpKeywordUsage.F1Label)
        usage = VSUSERCONTEXTATTRIBUTEUSAGE.VSUC_Usage_LookupF1;
      else
        usage = VSUSERCONTEXTATTRIBUTEUSAGE.VSUC_Usage_Lookup;
      context.AddAttribute(usage, "keyword", item.Value);
      context.SetDirty(1);
    }

    void RemoveAttribute(HelpKeyword item)
    {
      context.RemoveAttribute("keyword", item.Value);
      context.SetDirty(1);
    }
    
    #region IList<HelpKeyword> Members
    
    void IList<HelpKeyword>.Insert(int index, HelpKeyword item)
    {
      base.Insert(index, item);
      AddAttribute(item);
    }

    /// <summary>
    /// The attribute is removed using the item at the index before the base List.RemoveAt drops it.
    /// </summary>
    void IList<HelpKeyword>.RemoveAt(int index)
    {
      RemoveAttribute(this[index]);
      RemoveAt(index);
    }

    HelpKeyword IList<HelpKeyword>.this[int index]
    {
      get
      {
        return this[index];
      }
      // Removes the old keyword's attribute, replaces the item, then adds the new attribute.
      set
      {
        RemoveAttribute(this[index]);
        this[index] = value;
        AddAttribute(value);
      }
    }

    #endregion

    #region ICollection<HelpKeyword> Members

    void ICollection<HelpKeyword>.Add(HelpKeyword item)
    {
      base.Add(item);
      AddAttribute(item);
    }

    /// <summary>
    /// Each attribute is removed before the local list is cleared.
    /// </summary>
    void ICollection<HelpKeyword>.Clear()
    {
      foreach (HelpKeyword item in this)
        RemoveAttribute(item);
      Clear();
    }

    /// <summary>
    /// The attribute is removed only when the item was actually in the list.
    /// </summary>
    bool ICollection<HelpKeyword>.Remove(HelpKeyword item)
    {
      bool result = base.Remove(item);
      if (result)
        RemoveAttribute(item);
      return result;
    }

    #endregion
  }

  /// <summary>
  /// Every item must be a VsHelpContext; any other IHelpContext throws InvalidCastException in the
  /// add or remove helpers.
  /// </summary>
  internal class VsSubContextCollection : List<IHelpContext>, IList<IHelpContext>
  {
    IVsUserContext parentContext;
    
    public VsSubContextCollection(IVsUserContext parentContext)
    {
      this.parentContext = parentContext;
    }        

    /// <summary>
    /// Registers the child with the priority it reports now, which may be read from the IDE, and
    /// stores the resulting cookie and parent in the child.
    /// </summary>
    void AddUserContext(IHelpContext item)
    {
      uint cookie;

      VsHelpContext context = (VsHelpContext)item;

      parentContext.AddSubcontext(context.UserContext, (int)item.Priority, out cookie);      
      context.Cookie = cookie;
      context.ParentUserContext = parentContext;
    }

    /// <summary>
    /// Uses the child's stored cookie, then marks the child as detached by clearing its cookie and
    /// parent.
    /// </summary>
    void RemoveUserContext(IHelpContext item)
    {      
      VsHelpContext VsHelpContext = (VsHelpContext)item;

      parentContext.RemoveSubcontext(VsHelpContext.Cookie);
      VsHelpContext.Cookie = 0;
      VsHelpContext.ParentUserContext = null;
    }
    
    #region IList<IHelpContext> Members
    
    void IList<IHelpContext>.Insert(int index, IHelpContext item)
    {
      base.Insert(index, item);
      AddUserContext(item);
    }

    void IList<IHelpContext>.RemoveAt(int index)
    {
      RemoveUserContext(this[index]);
      RemoveAt(index);
    }

    IHelpContext IList<IHelpContext>.this[int index]
    {
      get
      {
        return this[index];
      }
      set
      {
        RemoveUserContext(this[index]);
        this[index] = value;
        AddUserContext(value);
      }
    }

    #endregion

    #region ICollection<IHelpContext> Members

    void ICollection<IHelpContext>.Add(IHelpContext item)
    {
      base.Add(item);
      AddUserContext(item);
    }

    void ICollection<IHelpContext>.Clear()
    {
      foreach (IHelpContext item in this)
      {
        ((VsHelpContext)item).Cookie = 0;
        ((VsHelpContext)item).ParentUserContext = null;
      }
      Clear();
      // Removes every subcontext of the parent at once; the children's cookie and parent reference
      // were cleared above.
      parentContext.RemoveAllSubcontext();
    }

    /// <summary>
    /// The parent registration is undone only if the item was found in the list.
    /// </summary>
    bool ICollection<IHelpContext>.Remove(IHelpContext item)
    {
      bool result = base.Remove(item);
      if (result)
        RemoveUserContext(item);
      return result;
    }

    #endregion
  }
}
