/*
 * Keyword list that marks its owning help context dirty whenever it is changed through the IList
 * or ICollection interfaces. Calls made on the List type itself, such as its public Add, bypass
 * the explicit members and leave the flag alone.
 */
using System.Collections.Generic;

namespace Devart.Shell
{
	internal class KeywordCollection : List<HelpKeyword>, IList<HelpKeyword>, ICollection<HelpKeyword>
	{
		IHelpContext context;

		public KeywordCollection(HelpContext context)
		{
			this.context = context;
		}

		void IList<HelpKeyword>.Insert(int index, HelpKeyword item)
		{
			base.Insert(index, item);
			context.IsDirty = true;
		}

		void IList<HelpKeyword>.RemoveAt(int index)
		{
			// Resolves to List's public RemoveAt, not back to this explicit member, so there is no
			// recursion.
			this.RemoveAt(index);
			context.IsDirty = true;
		}

		HelpKeyword IList<HelpKeyword>.this[int index]
		{
			get
			{
				return base[index];
			}
			set
			{
				base[index] = value;
				context.IsDirty = true;
			}
		}

		void ICollection<HelpKeyword>.Add(HelpKeyword item)
		{
			base.Add(item);
			context.IsDirty = true;
		}

		void ICollection<HelpKeyword>.Clear()
		{
			// Likewise calls List's own Clear rather than this explicit member.
			this.Clear();
			context.IsDirty = true;
		}

		bool ICollection<HelpKeyword>.Remove(HelpKeyword item)
		{
			bool res = base.Remove(item);
			// Set even when the item was not found and nothing was removed.
			context.IsDirty = true;
			return res;
		}
	}
}
