/*
 * Holds a help context made of a keyword list, optional nested contexts and a priority, with a
 * dirty flag that is raised when any of them changes. The two list classes implement the IList and
 * ICollection mutators explicitly, so every edit made through those interfaces marks the owning
 * context dirty. HelpContext hands out its lists typed as IList, so callers go through these
 * implementations. Update raises Updated and then clears the flag.
 */
using System;
using System.Collections.Generic;

namespace Devart.Shell
{
	class HelpContextKeywordList : List<HelpKeyword>, IList<HelpKeyword>, ICollection<HelpKeyword>
	{
		IHelpContext m_helpContext;

		public HelpContextKeywordList(HelpContext context)
			: base()
		{
			m_helpContext = context;
		}

		#region IList<HelpKeyword> Members

		/// <summary>
		/// Only calls made through IList&lt;HelpKeyword&gt; or ICollection&lt;HelpKeyword&gt; mark
		/// the context dirty; calling the List&lt;HelpKeyword&gt; methods directly does not.
		/// </summary>
		void System.Collections.Generic.IList<Devart.Shell.HelpKeyword>.Insert(int index, HelpKeyword item)
		{
			base.Insert(index, item);
			m_helpContext.IsDirty = true;
		}

		void System.Collections.Generic.IList<Devart.Shell.HelpKeyword>.RemoveAt(int index)
		{
			// Inside an explicit implementation, this.RemoveAt binds to the public List method,
			// not to this one.
			this.RemoveAt(index);
			m_helpContext.IsDirty = true;
		}

		HelpKeyword System.Collections.Generic.IList<Devart.Shell.HelpKeyword>.this[int index]
		{
			get
			{
				return base[index];
			}
			set
			{
				base[index] = value;
				m_helpContext.IsDirty = true;
			}
		}
		#endregion

		#region ICollection<HelpKeyword> Members

		void System.Collections.Generic.ICollection<Devart.Shell.HelpKeyword>.Add(HelpKeyword item)
		{
			base.Add(item);
			m_helpContext.IsDirty = true;
		}

		void System.Collections.Generic.ICollection<Devart.Shell.HelpKeyword>.Clear()
		{
			this.Clear();
			m_helpContext.IsDirty = true;
		}

		/// <summary>
		/// The context is marked dirty even when the item was not found and nothing was removed.
		/// </summary>
		bool System.Collections.Generic.ICollection<Devart.Shell.HelpKeyword>.Remove(HelpKeyword item)
		{
			bool result = base.Remove(item);
			m_helpContext.IsDirty = true;
			return result;
		}
		#endregion
	}

	/// <summary>
	/// Works like HelpContextKeywordList but holds nested contexts; it marks the parent context
	/// dirty, not the child being added.
	/// </summary>
	class HelpContextList : List<IHelpContext>, IList<IHelpContext>, ICollection<IHelpContext>
	{
		IHelpContext m_helpContext;

		public HelpContextList(IHelpContext helpContext)
			: base()
		{
			m_helpContext = helpContext;
		}

		#region IList<IHelpContext> Members

		void System.Collections.Generic.IList<Devart.Shell.IHelpContext>.Insert(int index, IHelpContext item)
		{
			base.Insert(index, item);
			m_helpContext.IsDirty = true;
		}

		void System.Collections.Generic.IList<Devart.Shell.IHelpContext>.RemoveAt(int index)
		{
			this.RemoveAt(index);
			m_helpContext.IsDirty = true;
		}

		IHelpContext System.Collections.Generic.IList<Devart.Shell.IHelpContext>.this[int index]
		{
			get
			{
				return base[index];
			}
			set
			{
				base[index] = value;
				m_helpContext.IsDirty = true;
			}
		}
		#endregion

		#region ICollection<IHelpContext> Members

		void System.Collections.Generic.ICollection<Devart.Shell.IHelpContext>.Add(IHelpContext item)
		{
			base.Add(item);
			m_helpContext.IsDirty = true;
		}

		void System.Collections.Generic.ICollection<Devart.Shell.IHelpContext>.Clear()
		{
			this.Clear();
			m_helpContext.IsDirty = true;
		}

		bool System.Collections.Generic.ICollection<Devart.Shell.IHelpContext>.Remove(IHelpContext item)
		{
			bool result = base.Remove(item);
			m_helpContext.IsDirty = true;
			return result;
		}

		#endregion
	}

	class HelpContext : IHelpContext
	{
		#region Private Fields

		private List<HelpKeyword> keywords;
		private List<IHelpContext> subContexts;

		#endregion

		#region Constructor

		public HelpContext()
		{
			keywords = null;
			subContexts = null;
			isDirty = false;
		}
		#endregion

		#region IHelpContext Members

		public IList<HelpKeyword> Keywords
		{
			get
			{
				// Lists are created on first access, so HasSubContexts can answer without creating
				// one.
				if (keywords == null)
					keywords = new HelpContextKeywordList(this);
				return keywords;
			}
		}

		public bool HasSubContexts
		{
			get
			{
				return ((subContexts != null) && (subContexts.Count > 0));
			}
		}

		public IList<IHelpContext> SubContexts
		{
			get
			{
				if (subContexts == null)
					subContexts = new HelpContextList(this);
				return subContexts;
			}
		}

		#region IsDirty
		private bool isDirty;

		public bool IsDirty
		{
			get
			{
				return isDirty;
			}
			set
			{
				isDirty = value;
			}
		}
		#endregion

		#region Priority
		private HelpContextPriority priority;

		public HelpContextPriority Priority
		{
			get
			{
				return priority;
			}
			set
			{
				// Assigning the same priority leaves the dirty flag untouched.
				if (priority != value)
				{
					priority = value;
					isDirty = true;
				}
			}
		}
		#endregion

		#region Update
		/// <summary>
		/// Handlers run while IsDirty is still true; the flag is cleared afterwards, which also
		/// clears any change a handler made during the event.
		/// </summary>
		public void Update()
		{
			if (Updated != null)
				Updated.Invoke(this, EventArgs.Empty);
			IsDirty = false;
		}
		#endregion

		#region Updated
		public event EventHandler Updated;
		#endregion

		#endregion
	}
}
