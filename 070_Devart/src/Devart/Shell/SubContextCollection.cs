/*
 * Sub-context list that marks its parent help context dirty on every change made through IList or
 * ICollection. Changes made through the List type directly do not.
 */
using System.Collections.Generic;

namespace Devart.Shell
{
	internal class SubContextCollection : List<IHelpContext>, IList<IHelpContext>, ICollection<IHelpContext>
	{
		IHelpContext parentContext;

		public SubContextCollection(IHelpContext parentContext)
		{
			this.parentContext = parentContext;
		}

		void IList<IHelpContext>.Insert(int index, IHelpContext item)
		{
			base.Insert(index, item);
			parentContext.IsDirty = true;
		}

		void IList<IHelpContext>.RemoveAt(int index)
		{
			// Calls List's public RemoveAt rather than this explicit member, so it does not
			// recurse.
			this.RemoveAt(index);
			parentContext.IsDirty = true;
		}

		IHelpContext IList<IHelpContext>.this[int index]
		{
			get
			{
				return base[index];
			}
			set
			{
				base[index] = value;
				parentContext.IsDirty = true;
			}
		}

		void ICollection<IHelpContext>.Add(IHelpContext item)
		{
			base.Add(item);
			parentContext.IsDirty = true;
		}

		void ICollection<IHelpContext>.Clear()
		{
            this.Clear();
			parentContext.IsDirty = true;
		}

		bool ICollection<IHelpContext>.Remove(IHelpContext item)
		{
			bool res = base.Remove(item);
			// Set even when the item was not found and nothing was removed.
			parentContext.IsDirty = true;
			return res;
		}
	}
}
