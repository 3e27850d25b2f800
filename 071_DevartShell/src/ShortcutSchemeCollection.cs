/*
 * Keeps shortcut schemes with unique names, looked up by case-sensitive name or by index. New
 * schemes are inserted by display order, while clones are appended at the end.
 */
using System;
using System.Collections;
using System.Windows.Forms;

using Devart.Shell.Common;
using Devart.Shell.Common.Utils;

namespace Devart.Shell
{
	internal class ShortcutSchemeCollection : CollectionBase, IShortcutSchemeCollection
	{
		public ShortcutSchemeCollection(ShortcutManager manager)
		{
			this.manager = manager;
		}
		public IShortcutScheme this[string name]
		{
			get
			{
				return FindShortcutScheme(name);
			}
		}
		public IShortcutScheme this[int index]
		{
			get
			{
				return (IShortcutScheme)this.List[index];
			}
		}
		internal IShortcutScheme Add(string name, string displayName, int order)
		{
			// A negative order becomes int.MaxValue, so such schemes go after all explicitly
			// ordered ones.
			if (order < 0) 
				order = int.MaxValue;

			CheckSchemeExists(name);

			IShortcutScheme sch = new ShortcutScheme(manager, name, displayName, order, Guid.Empty);
			
			int i = 0;
			// Inserts after every scheme with an equal or smaller order, so equal orders keep
			// insertion order. For example, with orders 1, 5, 5, a new order 5 goes to index 3.
			while (i < List.Count && 
				order >=  ((ShortcutScheme)this.List[i]).DisplayOrder
				)
			{
				i++;
			}
			List.Insert(i, sch);
			return sch;
		}
		public IShortcutScheme Add(string name, string displayName)
		{
			return Add(name, displayName, -1);
		}
		public IShortcutScheme Add(string name, string displayName, IShortcutScheme originalScheme)
		{
			CheckSchemeExists(name);
			
			// The clone keeps display order -1 and is appended without regard to DisplayOrder.
			ShortcutScheme sch = (ShortcutScheme)((ICloneable)originalScheme).Clone();
			sch.Name = name;
			sch.DisplayName = displayName;
			
			this.List.Add(sch);
			return sch;
		}
		
		private void CheckSchemeExists(string name)
		{
			if (this.FindShortcutScheme(name) != null)
				throw new ArgumentOutOfRangeException("name", name, "Specified keyboard mapping scheme already exists");
		}
		
		public void Remove(IShortcutScheme shortcutScheme)
		{
			int i = this.List.IndexOf(shortcutScheme);
			if (i != -1)
			{
				this.RemoveAt(i);
			}
		}

		private IShortcutScheme FindShortcutScheme(string schemeName)
		{
			for(int i = 0; i < this.Count; i++)
			{
				IShortcutScheme sch = (IShortcutScheme) this.List[i];
				// The == operator on strings compares ordinally, so names differing only in case
				// count as different schemes.
				if (sch.Name == schemeName)
					return sch;
			}
			return null;
		}

		private ShortcutManager manager;
	}
}
