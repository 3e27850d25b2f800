/*
 * Holds the shortcut contexts of a tmQ in a CollectionBase list and rebuilds each context as it is
 * inserted, whenever that manager has an active scheme.
 */
using System.Collections;

using Devart.Shell;

namespace Fm
{

	internal class ShortcutContextCollection : CollectionBase, IShortcutContextCollection, ICollection, IEnumerable
	{
		private tmQ manager;

		public ShortcutContextCollection(tmQ manager)
		{
			this.manager = manager;
		}

		public ShortcutContext GetContext(int index) { return (ShortcutContext)this.List[index]; }

		public IShortcutContext this[string name]
		{
			get
			{
				// Linear search that returns the first context with a matching name, or null.
				for (int index = 0; index < this.Count; ++index)
				{
					if ((this.List[index] as IShortcutContext).Name == name)
						return this.List[index] as IShortcutContext;
				}
				return (IShortcutContext)null;
			}
		}

		IShortcutContext IShortcutContextCollection.this[int index]
		{
			get
			{
				return (IShortcutContext)this.List[index];
			}
		}

		public IShortcutContext CreateContext(string a_name, string a_displayName, string a_registryPath)
		{
			IShortcutContext shortcutContext = (IShortcutContext)new ShortcutContext(a_name, a_displayName, a_registryPath, this.manager);
			this.List.Add((object)shortcutContext);
			return shortcutContext;
		}

		public void RemoveContext(IShortcutContext a_context)
		{
			// The context named Global cannot be removed; an absent context (index -1) or the
			// context at index 0 leaves the list unchanged.
			if (a_context.Name == "Global")
				throw new System.InvalidOperationException("Cannot delete global context.");
			int index = this.List.IndexOf((object)a_context);
			if (index <= 0)
				return;
			this.RemoveAt(index);
		}

		public int AddContext(IShortcutContext a_context)
		{
			return this.List.Add((object)a_context);
		}

		protected override void OnInsertComplete(int index, object value)
		{
			base.OnInsertComplete(index, value);
			// Runs for both CreateContext and AddContext; when a scheme is active, an inserted
			// value that is not a ShortcutContext makes the cast throw.
			if (this.manager.ActiveScheme == null)
				return;
			((ShortcutContext)value).Rebuild();
		}
	}
}
