/*
 * Resolves keyboard shortcuts to commands for one named context. It flattens the active scheme's
 * shortcut table of that name, and the tables it inherits, into two hash lookups. Rebuild must run
 * before lookups return anything.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

using Devart.Shell;

namespace Fm
{

	internal class ShortcutContext : IShortcutContext
	{
		private string name;
		private string displayName;
		private string registryPath;
		private ShortcutContext inheritedContext;
		/// <summary>
		/// Maps a key, widened to long, either to an ICommand or to the string "Group", which marks
		/// the first key of a chord.
		/// </summary>
		private Hashtable singleKeyCommands;
		private Hashtable chordCommands;
		private tmQ manager;

		public ShortcutContext(string name, string displayName, string registryPath, tmQ manager)
		{
			this.singleKeyCommands = new Hashtable();
			this.chordCommands = new Hashtable();
			this.name = name;
			this.displayName = displayName;
			this.registryPath = registryPath;
			this.manager = manager;
		}

		public string Name
		{
			get
			{
				return this.name;
			}
			set
			{
				this.name = value;
			}
		}

		public string DisplayName
		{
			get
			{
				return this.displayName;
			}
			set
			{
				this.displayName = value;
			}
		}

		internal string GetRegistryPath()
		{
			return this.registryPath;
		}

		internal void SetRegistryPath(string path)
		{
			this.registryPath = path;
		}

		public IShortcutContext InheritedContext
		{
			get
			{
				return inheritedContext;
			}
			set
			{
				// Anything that is not a ShortcutContext, including other IShortcutContext
				// implementations, is stored as null.
				this.inheritedContext = value as ShortcutContext;
			}
		}

		public ICommand FindCommand(Shortcut shortcut, out bool isGroup)
		{
			// A missing key gives null from the Hashtable, so the result is null with isGroup
			// false; a "Group" marker gives null with isGroup true.
			object o = this.singleKeyCommands[(long)(int)shortcut];
			if (o is string)
				isGroup = (string)o == "Group";
			else
				isGroup = false;
			return (o as ICommand);
		}

		public ICommand FindChordCommand(Shortcut firstKey, Shortcut secondKey)
		{
			long first = (int)firstKey;
			long second = (int)secondKey;
			// The chord key puts the first key in the low 32 bits and the second in the high 32
			// bits: first 5 and second 7 give 7·2^32 + 5.
			return (this.chordCommands[first | second << 32] as ICommand);
		}

		public void Rebuild()
		{
			this.singleKeyCommands.Clear();
			this.chordCommands.Clear();
			var shortcutTableList = new List<IShortcutTable>();
			// Tables are collected nearest first by following InheritedTable, so the first binding
			// seen for a key wins.
			for (var shortcutTable = this.manager.ActiveScheme.ShortcutTables[this.name]; shortcutTable != null; shortcutTable = shortcutTable.InheritedTable)
				shortcutTableList.Add(shortcutTable);
			foreach (var shortcutTable in shortcutTableList)
			{
				for (var index = 0; index < shortcutTable.Count; ++index)
				{
					if (shortcutTable[index].SecondKey == Shortcut.None)
					{
						if (!this.singleKeyCommands.Contains((long)(int) shortcutTable[index].FirstKey))
							this.singleKeyCommands.Add((long)(int) shortcutTable[index].FirstKey, shortcutTable[index].Command);
					}
					else
					{
						long first = (int) shortcutTable[index].FirstKey;
						long second = (int) shortcutTable[index].SecondKey;
						// A key already bound to a single command keeps that binding, so
						// FindCommand then reports no group even though chords starting with that
						// key are stored.
						if (!this.singleKeyCommands.Contains(first))
							this.singleKeyCommands.Add(first, "Group");
						// Only the first binding of a chord is kept, so the nearest table overrides inherited ones.
						if (!this.chordCommands.Contains(first | second << 32))
							this.chordCommands.Add(first | second << 32, shortcutTable[index].Command);
					}
				}
			}
		}

		public override string ToString()
		{
			return this.displayName;
		}
	}
}
