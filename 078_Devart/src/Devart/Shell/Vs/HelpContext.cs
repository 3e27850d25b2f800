/*
 * Wraps a Visual Studio IVsUserContext as a help context and keeps its keywords, subcontexts and
 * priority in step with it. The nested lists re-implement IList and ICollection members, so edits
 * made through those interfaces also add or remove keyword attributes or child contexts in the
 * user context. A child added as a subcontext records its parent's user context and cookie, which
 * its Priority setter uses to re-register itself. Subscribing to Updated advises the user context,
 * and UpdateUserContext forwards its callbacks to subscribers. Dispose unadvises and releases the
 * COM object.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;

namespace Devart.Shell.Vs
{
	/// <summary>
	/// A IHelpContext, that uses IVsUserContext for subcontexts.
	/// </summary>
	internal class HelpContext : IHelpContext, IDisposable, IVsUserContextUpdate
	{
		#region Nested types
		/// <summary>
		/// Synchronizes keywords list of help context and IVsUserContext
		/// </summary>
		class KeywordList : List<HelpKeyword>, IList<HelpKeyword>
		{
			private IVsUserContext userContext;

			public KeywordList(IVsUserContext userContext)
			{
				this.userContext = userContext;
			}

			/// <summary>
			/// Adds the keyword to the userContext
			/// </summary>
			private void AddKeyword(HelpKeyword item)
			{
				// F1Query keywords get the F1 lookup usage and every other usage gets plain
				// lookup; each added or removed attribute marks the context dirty.
				VSUSERCONTEXTATTRIBUTEUSAGE usage;
				if (item.Usage == HelpKeywordUsage.F1Query)
					usage = VSUSERCONTEXTATTRIBUTEUSAGE.VSUC_Usage_LookupF1;
				else
					usage = VSUSERCONTEXTATTRIBUTEUSAGE.VSUC_Usage_Lookup;
				userContext.AddAttribute(usage, "keyword", item.Value);
				userContext.SetDirty(1);
			}

			/// <summary>
			/// Removes the keyword from the userContext
			/// </summary>
			private void RemoveKeyword(HelpKeyword item)
			{
				userContext.RemoveAttribute("keyword", item.Value);
				userContext.SetDirty(1);
			}

			#region IList<T> Members

			void IList<HelpKeyword>.Insert(int index, HelpKeyword item)
			{
				// Unqualified calls inside these explicit members bind to List members, not back
				// to these ones, so nothing recurses; the list is updated before the user context.
				base.Insert(index, item);
				AddKeyword(item);
			}

			void IList<HelpKeyword>.RemoveAt(int index)
			{
				// The keyword is read before removal, because afterwards the index no longer
				// points at it.
				RemoveKeyword(this[index]);
				RemoveAt(index);
			}

			HelpKeyword IList<HelpKeyword>.this[int index]
			{
				get { return this[index]; }
				set
				{
					// A replacement first removes the old keyword's attribute, then stores the new
					// keyword and adds its attribute.
					RemoveKeyword(this[index]);
					this[index] = value;
					AddKeyword(value);
				}
			}
			#endregion

			#region ICollection<T> Members

			void ICollection<HelpKeyword>.Add(HelpKeyword item)
			{
				base.Add(item);
				AddKeyword(item);
			}

			void ICollection<HelpKeyword>.Clear()
			{
				foreach (HelpKeyword keyword in this)
					RemoveKeyword(keyword);
				Clear();
			}

			bool ICollection<HelpKeyword>.Remove(HelpKeyword item)
			{
				// The attribute is removed only when the list held the item, so removing an absent
				// keyword leaves the user context unchanged.
				bool removed = Remove(item);
				if (removed)
					RemoveKeyword(item);
				return removed;
			}

			#endregion
		}

		/// <summary>
		/// Synchronizes subcontext list of help context and IVsUserContext
		/// </summary>
		class SubContextList : List<IHelpContext>, IList<IHelpContext>
		{
			private IVsUserContext userContext;

			public SubContextList(IVsUserContext userContext)
			{
				this.userContext = userContext;
			}

			private void Associate(IHelpContext item)
			{
				uint subCookie;
				// Items must be HelpContext instances, or the cast throws InvalidCastException;
				// the child is added with its own Priority, and the cookie and parent are stored
				// on the child for later removal or re-registration.
				HelpContext helpContext = (HelpContext)item;
				userContext.AddSubcontext(helpContext.UserContext, (int)item.Priority, out subCookie);
				helpContext.SubCookie = subCookie;
				helpContext.ParentUserContext = userContext;
			}

			private void Dissociate(IHelpContext item)
			{
				HelpContext helpContext = (HelpContext)item;
				// Uses the cookie the child holds, which its Priority setter may have replaced,
				// then resets it and the parent so the child is detached.
				userContext.RemoveSubcontext(helpContext.SubCookie);
				helpContext.SubCookie = 0;
				helpContext.ParentUserContext = null;
			}

			#region IList<IHelpContext> Members

			void IList<IHelpContext>.Insert(int index, IHelpContext item)
			{
				base.Insert(index, item);
				Associate(item);
			}

			void IList<IHelpContext>.RemoveAt(int index)
			{
				Dissociate(this[index]);
				RemoveAt(index);
			}

			IHelpContext IList<IHelpContext>.this[int index]
			{
				get { return this[index]; }
				set
				{
					Dissociate(this[index]);
					this[index] = value;
					Associate(value);
				}
			}
			#endregion

			#region ICollection<IHelpContext> Members

			void ICollection<IHelpContext>.Add(IHelpContext item)
			{
				base.Add(item);
				Associate(item);
			}

			void ICollection<IHelpContext>.Clear()
			{
				// All subcontexts are removed from the user context at once; the children's
				// cookies and parent references are reset first.
				foreach (IHelpContext item in this)
				{
					HelpContext helpContext = (HelpContext)item;
					helpContext.SubCookie = 0;
					helpContext.ParentUserContext = null;
				}
				Clear();
				userContext.RemoveAllSubcontext();
			}

			bool ICollection<IHelpContext>.Remove(IHelpContext item)
			{
				bool removed = Remove(item);
				if (removed)
					Dissociate(item);
				return removed;
			}

			#endregion
		}
		#endregion

		/// <summary>
		/// Set only while this context is a subcontext of another, together with cookie below.
		/// </summary>
		private IVsUserContext _parentUserContext;
		private IVsUserContext userContext;
		private List<HelpKeyword> keywords;
		private List<IHelpContext> subContexts;
		private HelpContextPriority priority;
		private bool prioritySet;
		private uint cookie;

		private EventHandler updated;
		/// <summary>
		/// Zero whenever no update sink is registered with the user context.
		/// </summary>
		private uint updateCookie;

		public HelpContext(IVsUserContext userCtx)
		{
			if (userCtx == null)
				throw new ArgumentNullException("userContext");

			userContext = userCtx;
		}

		public void Dispose()
		{
			// A second call finds userContext null and does nothing; the update subscription is
			// given back before the COM reference is released.
			if (userContext != null)
			{
				if (updateCookie != 0)
					userContext.UnadviseUpdate(updateCookie);
				Marshal.ReleaseComObject(userContext);
				updateCookie = 0;
				userContext = null;
			}
		}

		internal IVsUserContext ParentUserContext
		{
			get { return _parentUserContext; }
			set { _parentUserContext = value; }	
		}

		internal IVsUserContext UserContext
		{
			get { return userContext; }
		}

		internal uint SubCookie
		{
			get { return cookie; }
			set { cookie = value; }
		}

		#region IHelpContext Members

		public bool IsDirty
		{
			get
			{
				int flag;
				userContext.IsDirty(out flag);
				// Any positive flag counts as dirty.
				return flag > 0;
			}
			set { userContext.SetDirty(value ? 1 : 0); }
		}

		/// <summary>
		/// Gets the help keywords of this context
		/// </summary>
		/// <remarks>
		/// Keywords are synchronized with the Keyword attributes of the UserContext.
		/// </remarks>
		public IList<HelpKeyword> Keywords
		{
			get
			{
				// The list is created on first access and bound to the user context held at that
				// moment.
				if (keywords == null)
					keywords = new KeywordList(userContext);
				return keywords;
			}
		}

		public bool HasSubContexts
		{
			// Reads the field directly, so asking never creates the subcontext list.
			get { return subContexts != null && subContexts.Count > 0; }
		}

		public IList<IHelpContext> SubContexts
		{
			get
			{
				if (subContexts == null)
					subContexts = new SubContextList(userContext);
				return subContexts;
			}
		}

		/// <summary>
		/// Until a value is set, reading refreshes the cached priority from the user context; the
		/// setter compares against that cache.
		/// </summary>
		public HelpContextPriority Priority
		{
			get
			{
				if (!prioritySet)
				{
					int priority;
					userContext.GetPriority(out priority);
					this.priority = (HelpContextPriority)priority;
				}
				return this.priority;
			}
			set
			{
				// prioritySet is set before the comparison, so even setting the current value
				// stops later reads from querying the user context.
				prioritySet = true;
				if (this.priority != value)
				{
					this.priority = value;
					// Only a context attached to a parent re-registers; the new cookie goes into
					// the same field SubCookie exposes, so a later Dissociate removes the current
					// registration.
					if (ParentUserContext != null)
					{
						// UserContext may add only once
						ParentUserContext.RemoveSubcontext(cookie);
						ParentUserContext.AddSubcontext(userContext, (int)this.priority, out cookie);
					}
				}
			}
		}

		public void Update()
		{
			userContext.Update();
		}

		public event EventHandler Updated
		{
			add
			{
				updated += value;
				// Only the first subscriber advises the user context, and the sink stays
				// registered until the last one leaves: adding A and B advises once, removing A
				// keeps it, and removing B unadvises and resets the cookie to zero.
				if (updateCookie == 0)
					userContext.AdviseUpdate(this, out updateCookie);
			}
			remove
			{
				updated -= value;
				if (updated == null && updateCookie != 0)
				{
					userContext.UnadviseUpdate(updateCookie);
					updateCookie = 0;
				}
			}
		}

		#endregion

		#region IVsUserContextUpdate Members

		/// <summary>
		/// The context and changed-attribute arguments are not used; every callback raises Updated
		/// with empty arguments and returns S_OK.
		/// </summary>
		public int UpdateUserContext(IVsUserContext pContext, uint lAttrChanged)
		{
			if (updated != null)
				updated(this, EventArgs.Empty);
			return VSConstants.S_OK;
		}
		#endregion
	}
}
