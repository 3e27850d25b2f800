/*
 * Holds a scheme's shortcut tables, at most one per context name when added through Add, with
 * typed indexers for internal use and explicit interface indexers for callers of
 * IShortcutTableCollection. Lookup by context is a linear, case-sensitive scan.
 */
using System;
using System.Collections;

namespace Devart.Shell
{
	/// <summary>
	/// Represents a collection of shortcut tables.
	/// </summary>
	internal class ShortcutTableCollection : CollectionBase, IShortcutTableCollection
	{
		private ShortcutScheme scheme;

		/// <summary>
		/// Initializes a new instance of the <see cref="ShortcutTableCollection"/> class.
		/// </summary>
		public ShortcutTableCollection(ShortcutScheme scheme)
		{
			this.scheme = scheme;
		}

		public ShortcutTable this[int index]
		{
			get
			{
				return (ShortcutTable)List[index];
			}
		}

		public ShortcutTable this[string contextName]
		{
			get
			{
				return FindShortcutTable(contextName);
			}
		}

		IShortcutTable IShortcutTableCollection.this[int index]
		{
			get
			{
				return (IShortcutTable)List[index];
			}
		}

		IShortcutTable IShortcutTableCollection.this[string contextName]
		{
			get
			{
				return this.FindShortcutTable(contextName);
			}
		}

		public IShortcutTable Add(string context)
		{
			var shortcutTable = this.FindShortcutTable(context);
			if (shortcutTable != null)
			{
				// A second table for the same context is refused with an exception rather than
				// returning the existing one.
				throw new ArgumentOutOfRangeException("Shortcut table for the specified context already exists.");
			}

            shortcutTable = new ShortcutTable(scheme, context);
			List.Add(shortcutTable);
			return shortcutTable;
		}

		/// <summary>
		/// Removing a table that is not in the collection does nothing.
		/// </summary>
		public void Remove(IShortcutTable shortcutTable)
		{
			int num = List.IndexOf(shortcutTable);
			if (num >= 0)
			{
				RemoveAt(num);
			}
		}

		internal ShortcutTable FindShortcutTable(string contextName)
		{
			for (int i = 0; i < Count; i++)
			{
				if (this[i].ContextName == contextName)
				{
					return this[i];
				}
			}

			return null;
		}
	}
}
