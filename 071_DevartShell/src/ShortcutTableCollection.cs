/*
 * Holds the shortcut tables of one scheme, at most one per context name when added through
 * Add(string). The typed and interface indexers share the same linear, case-sensitive FindTable.
 * Adding through the IList interface inherited from CollectionBase skips the duplicate check,
 * which LoadFromXml and Clone rely on to insert ready-made tables.
 */
using System;
using System.Collections;

using Devart.Shell.Common;
using Devart.Shell.Common.Utils;

namespace Devart.Shell
{
	// IList implementation by shortcut table
	internal class ShortcutTableCollection : CollectionBase, IShortcutTableCollection
	{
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
				return this.FindTable(contextName);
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
				return this.FindTable(contextName);
			}
		}

		public IShortcutTable Add(string context)
		{
			IShortcutTable table = this.FindTable(context);
			if (table != null)
			{
				// Rejects a second table for the same context.
				// ShortcutScheme.AssignCommandShortcut calls this only after the string indexer
				// returned null.
				throw new ArgumentOutOfRangeException("Shortcut table for the specified context already exists.");
			}
			table = new ShortcutTable(scheme, context);
			this.List.Add(table);
			return table;
		}

		public void Remove(IShortcutTable table)
		{
			int i = this.List.IndexOf(table);
			if (i >= 0)
			{
				this.RemoveAt(i);
			}
		}   
		
		internal ShortcutTable FindTable(string contextName)
		{
			for (int i=0; i<this.Count; i++)
			{
				if (this[i].ContextName == contextName) 
					return this[i];
			}
			// Null means no table for that context. Callers such as AssignCommandShortcut and
			// Merge create one in that case.
			return null;
		}

		private ShortcutScheme scheme;
	}
}
