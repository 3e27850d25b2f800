/*
 * Wraps a Visual Studio IVsUserContext so that the managed lists of help keywords and sub-contexts
 * stay in step with the native context. HelpKeywordList and HelpContextList are List<T> subclasses
 * whose explicit IList/ICollection members first change the list and then write the same change
 * into the wrapped IVsUserContext. Only calls made through those interfaces reach the explicit
 * members; calling the public List<T> methods on the concrete type changes the managed list alone.
 * HelpContext creates both lists lazily over its own user context. When one HelpContext is added
 * to another's SubContexts, it receives the registration cookie and the parent context, and its
 * Priority setter later needs both to re-register.
 */
using System;
using System.Collections;
using EnvDTE;
using Microsoft.VisualStudio.Shell.Interop;
using System.Collections.Generic;

namespace YX
{ /// <summary>
  /// Helper structure for accessing the keywords dictionary
  /// </summary>
    internal class HelpKeywordList : List<Devart.Shell.HelpKeyword>, IList<Devart.Shell.HelpKeyword>
    {
        /// <summary>
        /// The native context that every keyword change is written into; it is the same object the
        /// owning HelpContext wraps.
        /// </summary>
        private IVsUserContext userContext;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="userContext">Keywords dictionary</param>
        public HelpKeywordList(IVsUserContext userContext)
        {
            this.userContext = userContext;
        }

        private void AddKeyword(Devart.Shell.HelpKeyword keyword)
        {
            VSUSERCONTEXTATTRIBUTEUSAGE usage;
            // Keywords with the Or usage are registered as F1 lookup attributes, and every other
            // usage as a plain lookup attribute, all under the attribute name "keyword".
            if (keyword.Usage == Devart.Shell.HelpKeywordUsage.VSUserContextAttributeOr)
                usage = VSUSERCONTEXTATTRIBUTEUSAGE.VSUC_Usage_LookupF1;
            else
                usage = VSUSERCONTEXTATTRIBUTEUSAGE.VSUC_Usage_Lookup;

            userContext.AddAttribute(usage, "keyword", keyword.Value);
            // Marking the context dirty after each change signals that its attributes differ from
            // what was last published.
            userContext.SetDirty(1);
        }

        private void RemoveKeyword(Devart.Shell.HelpKeyword keyword)
        {
            // Removal matches on the attribute name and the keyword value only, so usage plays no
            // part here.
            userContext.RemoveAttribute("keyword", keyword.Value);
            userContext.SetDirty(1);
        }

        #region IList Members

        void System.Collections.Generic.IList<Devart.Shell.HelpKeyword>.Insert(int index, Devart.Shell.HelpKeyword item)
        {
            base.Insert(index, item);
            AddKeyword(item);
        }

        void System.Collections.Generic.IList<Devart.Shell.HelpKeyword>.RemoveAt(int index)
        {
            // The item is read before base.RemoveAt, while the index still points at it.
            RemoveKeyword(this[index]);
            base.RemoveAt(index);
        }

        Devart.Shell.HelpKeyword System.Collections.Generic.IList<Devart.Shell.HelpKeyword>.this[int index]
        {
            get
            {
                // Inside the class, this[index] binds to List<T>'s public indexer rather than this
                // explicit one, so the getter does not recurse.
                return this[index];
            }
            set
            {
                // The old keyword is removed from the native context before the slot is
                // overwritten, because afterwards its value can no longer be read.
                RemoveKeyword(this[index]);
                this[index] = value;
                AddKeyword(value);
            }
        }

        void System.Collections.Generic.ICollection<Devart.Shell.HelpKeyword>.Add(Devart.Shell.HelpKeyword item)
        {
            base.Add(item);
            AddKeyword(item);
        }

        void System.Collections.Generic.ICollection<Devart.Shell.HelpKeyword>.Clear()
        {
            // Each attribute is removed while the list still holds its items; base.Clear runs
            // last.
            foreach (Devart.Shell.HelpKeyword item in this)
                RemoveKeyword(item);
            base.Clear();
        }

        bool System.Collections.Generic.ICollection<Devart.Shell.HelpKeyword>.Remove(Devart.Shell.HelpKeyword item)
        {
            // The native context is touched only when the item was actually found in the list.
            bool removed = base.Remove(item);
            if (removed) RemoveKeyword(item);
            return removed;
        }

        #endregion
    }

    /// <summary>
    /// Helper structure for accessing the help contexts sub-dictionaries
    /// </summary>
    internal class HelpContextList : List<Devart.Shell.IHelpContext>, IList<Devart.Shell.IHelpContext>
    {
        /// <summary>
        /// For this list, userContext is the parent under which every sub-context is registered.
        /// </summary>
        private IVsUserContext userContext;

        public HelpContextList(IVsUserContext userContext)
        {
            this.userContext = userContext;
        }

        private void AttachContext(Devart.Shell.IHelpContext context)
        {
          uint cookie;
          // The cast requires every item to be a HelpContext; any other IHelpContext
          // implementation throws InvalidCastException here.
          HelpContext c = (HelpContext)context;
            userContext.AddSubcontext(c.GetUserContext(), (int)context.Priority, out cookie);
            // The child keeps the cookie and the parent, so that DetachContext and the child's
            // Priority setter can address its registration later.
            c.SetCookie(cookie);
            c.SetParentContext(userContext);
        }

        private void DetachContext(Devart.Shell.IHelpContext context)
        {
            HelpContext c = (HelpContext)context;
            // The child is removed under its stored cookie, then reset to the detached state:
            // cookie 0 and no parent.
            userContext.RemoveSubcontext(c.GetCookie());
            c.SetCookie(0);
            c.SetParentContext(null);
        }

        #region IList Members

        void System.Collections.Generic.IList<Devart.Shell.IHelpContext>.Insert(int index, Devart.Shell.IHelpContext item)
        {
            base.Insert(index, item);
            AttachContext(item);
        }

        void System.Collections.Generic.IList<Devart.Shell.IHelpContext>.RemoveAt(int index)
        {
            DetachContext(this[index]);
            base.RemoveAt(index);
        }

        Devart.Shell.IHelpContext IList<Devart.Shell.IHelpContext>.this[int index]
        {
            get
            {
                return this[index];
            }
            set
            {
                DetachContext(this[index]);
                this[index] = value;
                AttachContext(value);
            }
        }

        void System.Collections.Generic.ICollection<Devart.Shell.IHelpContext>.Add(Devart.Shell.IHelpContext item)
        {
            base.Add(item);
            AttachContext(item);
        }

        void System.Collections.Generic.ICollection<Devart.Shell.IHelpContext>.Clear()
        {
            foreach (Devart.Shell.IHelpContext item in this)
            {
                // Unlike AttachContext, this uses 'as', so items that are not HelpContext are
                // skipped instead of throwing.
                HelpContext c = item as HelpContext;
                if (c != null)
                {
                    c.SetCookie(0);
                    c.SetParentContext(null);
                }
            }
            base.Clear();
            // Children are unregistered with a single native call rather than one RemoveSubcontext
            // per cookie.
            userContext.RemoveAllSubcontext();
        }

        bool System.Collections.Generic.ICollection<Devart.Shell.IHelpContext>.Remove(Devart.Shell.IHelpContext item)
        {
            bool removed = base.Remove(item);
            if (removed) DetachContext(item);
            return removed;
        }

        #endregion
    }

    /// <summary>
    /// The help context implementation
    /// </summary>
    internal class HelpContext 
        : Devart.Shell.IHelpContext, IVsUserContextUpdate
    {
        /// <summary>
        /// Set only while this context is registered under another one through HelpContextList;
        /// otherwise it is null.
        /// </summary>
        private IVsUserContext parentContext;
        private IVsUserContext userContext;
        private List<Devart.Shell.HelpKeyword> keywords;
        private List<Devart.Shell.IHelpContext> subContexts;
        private Devart.Shell.HelpContextPriority priority;
        /// <summary>
        /// Registration handle under parentContext; 0 while detached.
        /// </summary>
        private uint cookie;
        private bool prioritySet;
        private EventHandler updated;
        /// <summary>
        /// Handle of the AdviseUpdate registration; 0 means this object is not advised.
        /// </summary>
        private uint updateCookie;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="userContext">Windows help context manager</param>
        public HelpContext(IVsUserContext userContext)
        {
            if (userContext == null)
                throw new ArgumentNullException("userContext");

            this.userContext = userContext;
        }

        #region IHelpContext Members

        /// <summary>
        /// Releases the unmanaged resources
        /// </summary>
        public void Dispose()
        {
            if (userContext != null)
            {
                // The update advice is removed before the COM object is released, because the
                // release gives up this wrapper's reference to it. Nulling the field turns a
                // second Dispose into a no-op.
                if (updateCookie != 0)
                    userContext.UnadviseUpdate(updateCookie);
              System.Runtime.InteropServices.Marshal.ReleaseComObject(userContext);
                updateCookie = 0;
                userContext = null;
            }
        }

        /// <summary>
        /// Returns the parent Windows help context
        /// </summary>
        public IVsUserContext GetParentContext()
        {
            return parentContext;
        }
        /// <summary>
        /// Sets the Windows help context parent
        /// </summary>
        public void SetParentContext(IVsUserContext parent)
        {
            parentContext = parent;
        }
        /// <summary>
        /// Returns the wrapped Windows help context
        /// </summary>
        public IVsUserContext GetUserContext()
        {
            return userContext;
        }
        /// <summary>
        /// Returns the wrapped Windows help context handle
        /// </summary>
        public uint GetCookie()
        {
            return cookie;
        }
        /// <summary>
        /// Sets the wrapped Windows help context handle
        /// </summary>
        public void SetCookie(uint value)
        {
            cookie = value;
        }

        /// <summary>
        /// Specifies whether the context is dirty
        /// </summary>
        public bool IsDirty
        {
            get
            {
                int dirty;
                userContext.IsDirty(out dirty);
                // Any positive value from the native call counts as dirty.
                return (dirty > 0);
            }
            set
            {
                userContext.SetDirty((value) ? 1 : 0);
            }
        }

        /// <summary>
        /// Returns the keywords of the help context
        /// </summary>
        public IList<Devart.Shell.HelpKeyword> Keywords
        {
            get
            {
                // Created once and then reused, so every caller sees the same list over this
                // context.
                if (keywords == null)
                    keywords = new HelpKeywordList(userContext);
                return keywords;
            }
        }

        /// <summary>
        /// Specifies whether the help context has sub-contexts
        /// </summary>
        public bool HasSubContexts
        {
            get
            {
                // Checks the field directly, so this query never creates the sub-context list.
                return subContexts != null && subContexts.Count > 0;
            }
        }

        /// <summary>
        /// Returns the collection of the sub-contexts
        /// </summary>
        public IList<Devart.Shell.IHelpContext> SubContexts
        {
            get
            {
                // The new list uses this context as the parent for the children it registers.
                if (subContexts == null)
                    subContexts = new HelpContextList(userContext);
                return subContexts;
            }
        }

        /// <summary>
        /// Returns or sets the priority of the help context
        /// </summary>
        public Devart.Shell.HelpContextPriority Priority
        {
            get
            {
                // Until a value is set, the getter refreshes the cached field from VS; the setter
                // compares against that cached value.
                if (!prioritySet)
                {
                    int value;
                    userContext.GetPriority(out value);
                    priority = (Devart.Shell.HelpContextPriority)value;
                }
                return priority;
            }
            set
            {
                // From now on the getter returns the cached value and no longer queries VS.
                prioritySet = true;
                if (priority != value)
                {
                    priority = value;
                    // Only an attached context is re-registered: it is removed under its old
                    // cookie and added again with the new priority, which also replaces the
                    // cookie. A detached context just keeps the value, and AttachContext reads it
                    // through Priority when it registers.
                    if (parentContext != null)
                    {
                        parentContext.RemoveSubcontext(cookie);
                        parentContext.AddSubcontext(userContext, (int)priority, out cookie);
                    }
                }
            }
        }

        /// <summary>
        /// Updates the context with the current list of keywords
        /// </summary>
        public void Update()
        {
            userContext.Update();
        }

        /// <summary>
        /// Notification is sent if the user has moved the focus away from the associated window and there is dirty data.
        /// </summary>
        public event EventHandler Updated
        {
            add
            {
                updated += value;
                // The first subscriber advises VS with this object; a nonzero cookie prevents a
                // second advise for later subscribers.
                if (updateCookie == 0)
                    userContext.AdviseUpdate(this, out updateCookie);
            }
            remove
            {
                updated -= value;
                // The advice is dropped only after the last handler is gone, and the cookie is
                // reset so the next subscriber advises again.
                if (updated == null && updateCookie != 0)
                {
                    userContext.UnadviseUpdate(updateCookie);
                    updateCookie = 0;
                }
            }
        }

        #endregion

        #region IVsUserContextUpdate Members

        public int UpdateUserContext(IVsUserContext pUserCtx, uint dwFlags)
        {
            // Callback from VS through AdviseUpdate. The passed context and flags are ignored, and
            // 0 (S_OK) is returned whether or not a handler ran.
            if (updated != null)
                updated(this, EventArgs.Empty);
            return 0;
        }
        #endregion
    }
}
