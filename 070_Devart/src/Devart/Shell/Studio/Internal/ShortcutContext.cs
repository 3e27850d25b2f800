/*
 * Turns the active scheme's shortcut tables into two lookups for one named context: one for single
 * keystrokes, and one for two-key chords whose first key is marked as a group. CreateCommands
 * walks the context's own table and then each inherited table, so a binding in a more derived
 * table wins. The GetCommand overloads only read these lookups, and they return null until
 * CreateCommands has run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using Devart.Shell;
using Devart.Shell.Studio.Internal;
#pragma warning disable 618
 
namespace Devart.Shell.Studio.Internal
{
	internal class ShortcutContext : IShortcutContext
	{
		private string name;
		private string displayName;
		private string resourceName;
		private SchemeService _manager;
		private ShortcutContext parentContext;
		
		/// <summary>
		/// Keyed by first key. Each value is either the bound command or the marker string "Group"
		/// when that key starts a chord.
		/// </summary>
		private Hashtable parentHashCommand = new Hashtable();
		/// <summary>
		/// Keyed by both keys packed into one long, with the first key in the low 32 bits and the
		/// second in the high 32 bits. For example, keys 5 and 7 give 7 shifted left 32 bits, or 5,
		/// which is 30064771077.
		/// </summary>
		private Hashtable childHashCommand = new Hashtable();

		public ShortcutContext(string name, string displayName, string resourceName, SchemeService manager)
		{
			this.name = name;
			this.displayName = displayName;
			this.resourceName = resourceName;
			this._manager = manager;
		}

		public string Name
		{
			get
			{
				return name;
			}
			set
			{
				name = value;
			}
		}

		public string DisplayName
		{
			get
			{
				return displayName;
			}
			set
			{
				displayName = value;
			}
		}

		public IShortcutContext InheritedContext
		{
			get
			{
				return parentContext;
			}
			set
			{
				// Any value that is not a ShortcutContext is stored as null.
				parentContext = value as ShortcutContext;
			}
		}

		internal string ResourceName
		{
			get
			{
				return resourceName;
			}
			set
			{
				resourceName = value;
			}
		}

		#region IShortcutContext Members

		public ICommand GetCommand(Shortcut shortcut, out bool isGroup)
		{
			object asc = parentHashCommand[(long)shortcut];
			// isGroup is true only when the first key starts a chord and no single-key command was
			// bound to that key first; in that case the method returns null.
			isGroup = asc is string && (string)asc == "Group";
			return asc as ICommand;
		}

		public ICommand GetCommand(Shortcut shortcutOne, Shortcut shortcutTwo)
		{
			long one = (long)shortcutOne;
			long two = (long)shortcutTwo;
			return childHashCommand[one | (two << 32)] as ICommand;
		}

		public void CreateCommands()
		{
			parentHashCommand.Clear();
			childHashCommand.Clear();
			List<IShortcutTable> stack = new List<IShortcutTable>();
			for (IShortcutTable table = _manager.ActiveScheme.ShortcutTables[name]; table != null; table = table.InheritedTable)
				stack.Add(table);
			foreach (IShortcutTable table in stack)
			{
				for (int i = 0; i < table.Count; i++)
				{
					// A zero second key means a single-keystroke binding.
					if ((int)table[i].SecondKey == 0)
					{
						if (!parentHashCommand.Contains((long)table[i].FirstKey))
							parentHashCommand.Add((long)table[i].FirstKey, table[i].Command);
					}
					else
					{
						long one = (long)table[i].FirstKey;
						long two = (long)table[i].SecondKey;
						if (!parentHashCommand.Contains(one))
							parentHashCommand.Add(one, "Group");
						// A chord is skipped when a more derived table already bound it.
						if (!childHashCommand.Contains(one | (two << 32)))
							childHashCommand.Add(one | (two << 32), table[i].Command);
					}
				}
			}
		}
		#endregion

		public override string ToString()
		{
			return displayName;
		}
	}
}
