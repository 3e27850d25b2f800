/*
 * Wraps a Visual Studio user context as an IHelpContext covering keywords, subcontexts, priority,
 * the dirty flag and update notifications. Each instance owns its local context and releases it in
 * Dispose. Its parent context and subcontext cookie are set by SubContextList when it is attached
 * to another context. SubContextList mirrors list edits into AddSubcontext and RemoveSubcontext
 * calls on the owning context. Update notifications are advised when the first handler subscribes
 * and unadvised when the last one leaves.
 */
using System;
using Microsoft.VisualStudio.Shell.Interop;
using System.Collections.Generic;
using Devart.Shell;

internal class UserContextHelpContext : IHelpContext, IDisposable, IVsUserContextUpdate
{
	/// <summary>
	/// _userContext is the parent this instance is attached to; _localUserContext is the context
	/// this instance owns.
	/// </summary>
	private IVsUserContext _userContext;
	private IVsUserContext _localUserContext;
	private List<HelpKeyword> _keywords;
	private List<IHelpContext> _subContexts;
	private HelpContextPriority _priority;
	private bool _prioritySet;
	/// <summary>
	/// The cookie returned by the parent's AddSubcontext, later needed to remove this subcontext.
	/// </summary>
	private uint _cookie;
	private EventHandler _updated;
	/// <summary>
	/// Nonzero while this object is advised for update callbacks.
	/// </summary>
	private uint _advSink;

	public UserContextHelpContext(IVsUserContext userContext)
	{
		if (userContext == null)
			throw new ArgumentNullException("userContext");

		this._localUserContext = userContext;
	}

	public void Dispose()
	{
		if (this._localUserContext != null)
		{
			// The update advise is dropped before the COM object is released.
			if (this._advSink != 0)
				this._localUserContext.UnadviseUpdate(this._advSink);
			System.Runtime.InteropServices.Marshal.ReleaseComObject(this._localUserContext);
			this._advSink = 0;
			this._localUserContext = null;
		}
	}

	public IVsUserContext GetParentContext()
	{
		return this._userContext;
	}

	public void SetParentContext(IVsUserContext value)
	{
		this._userContext = value;
	}

	public IVsUserContext GetUserContext()
	{
		return this._localUserContext;
	}

	public uint GetSubcontextCookie()
	{
		return this._cookie;
	}

	public void SetSubcontextCookie(uint value)
	{
		this._cookie = value;
	}

	public bool IsDirty
	{
		get
		{
			int res;
			this._localUserContext.IsDirty(out res);
			// Any positive value counts as dirty.
			return (res > 0);
		}
		set
		{
			this._localUserContext.SetDirty((value) ? 1 : 0);
		}
	}

	public IList<HelpKeyword> Keywords
	{
		get
		{
			if (this._keywords == null)
				this._keywords = new YX.HelpKeywordList(this._localUserContext);
			return this._keywords;
		}
	}

	public bool HasSubContexts
	{
		get
		{
			// This check does not create the list, unlike SubContexts.
			return (this._subContexts != null) && (this._subContexts.Count > 0);
		}
	}

	public IList<IHelpContext> SubContexts
	{
		get
		{
			if (this._subContexts == null)
				this._subContexts = new SubContextList(this._localUserContext);
			return this._subContexts;
		}
	}

	/// <summary>
	/// Until a value is set, reading refreshes the cached priority from the context. Changing it
	/// re-registers the subcontext with the parent, because priority is fixed when a subcontext is
	/// added.
	/// </summary>
	public HelpContextPriority Priority
	{
		get
		{
			if (!this._prioritySet)
			{
				int priority;
				this._localUserContext.GetPriority(out priority);
				this._priority = (HelpContextPriority)priority;
			}
			return this._priority;
		}
		set
		{
			this._prioritySet = true;
			// The flag is set even when the value is unchanged, so later reads stop querying the
			// context.
			if (this._priority != value)
			{
				this._priority = value;
				// Without a parent the new priority is only cached here.
				if (this._userContext != null)
				{
					this._userContext.RemoveSubcontext(this._cookie);
					this._userContext.AddSubcontext(this._localUserContext, (int)this._priority, out this._cookie);
				}
			}

		}
	}

	public void Update()
	{
		this._localUserContext.Update();
	}

	public event EventHandler Updated
	{
		add
		{
			this._updated += value;
			// Only the first subscription registers with the context.
			if (this._advSink == 0)
				this._localUserContext.AdviseUpdate(this, out this._advSink);
		}
		remove
		{
			this._updated -= value;
			if (this._updated == null && this._advSink != 0)
			{
				this._localUserContext.UnadviseUpdate(this._advSink);
				this._advSink = 0;
			}
		}
	}

	/// <summary>
	/// This callback from the context raises Updated and returns 0 for success.
	/// </summary>
	public int UpdateUserContext(IVsUserContext pCtx, uint dwCookie)
	{
		if (this._updated != null)
			this._updated(this, EventArgs.Empty);
		return 0;
	}
}

/// <summary>
/// Only the explicit interface members below register and unregister with the context, so calls
/// made through IList or ICollection keep both sides in step. Calls made through the List type
/// itself do not.
/// </summary>
internal class SubContextList : List<IHelpContext>, IList<IHelpContext>
{
	private IVsUserContext _context;

	public SubContextList(IVsUserContext context)
	{
		_context = context;
	}

	private void AdvInsert(IHelpContext item)
	{
		uint Cookie;
		// Items must be UserContextHelpContext instances; any other type throws
		// InvalidCastException.
		UserContextHelpContext helpContext = (UserContextHelpContext)item;
		// Reading Priority here may query the child context if no priority was set.
		_context.AddSubcontext(helpContext.GetUserContext(), (int)item.Priority, out Cookie);
		helpContext.SetSubcontextCookie(Cookie);
		helpContext.SetParentContext(_context);
	}

	private void AdvRemove(IHelpContext item)
	{
		UserContextHelpContext helpContext = (UserContextHelpContext)item;
		_context.RemoveSubcontext(helpContext.GetSubcontextCookie());
		helpContext.SetSubcontextCookie(0);
		helpContext.SetParentContext(null);
	}

	#region IList<IHelpContext> Members

	#region Replaced List implementation

	void IList<IHelpContext>.Insert(int index, IHelpContext item)
	{
		base.Insert(index, item);
		AdvInsert(item);
	}

	void IList<IHelpContext>.RemoveAt(int index)
	{
		// Registration is removed while the item can still be reached by its index.
		AdvRemove(base[index]);
		base.RemoveAt(index);
	}

	#endregion

	#endregion

	#region ICollection<IHelpContext> Members

	#region Replaced List implementation

	IHelpContext IList<IHelpContext>.this[int index]
	{
		get
		{
			return base[index];
		}
		set
		{
			// Replacing an item unregisters the old one and registers the new one with its own
			// cookie.
			AdvRemove(base[index]);
			base[index] = value;
			AdvInsert(value);
		}
	}

	void ICollection<IHelpContext>.Add(IHelpContext item)
	{
		base.Add(item);
		AdvInsert(item);
	}

	/// <summary>
	/// Resets the removed items' cookies and parent links, then removes them all at once.
	/// </summary>
	void ICollection<IHelpContext>.Clear()
	{
		foreach (IHelpContext item in this)
		{
			UserContextHelpContext helpContext = (UserContextHelpContext)item;
			helpContext.SetSubcontextCookie(0);
			helpContext.SetParentContext(null);
		}
		base.Clear();
		// One call removes every subcontext from the owning context.
		_context.RemoveAllSubcontext();
	}

	bool ICollection<IHelpContext>.Remove(IHelpContext item)
	{
		// Unregistration happens only when the item was actually in the list.
		bool result = base.Remove(item);
		if (result)
			AdvRemove(item);
		return result;
	}

	#endregion

	#endregion
}
