/*
 * Keeps shortcut strings per command, grouped under a parent command name in a two-level lookup:
 * the parent name maps to a list of entries, and each entry pairs a command name with its
 * shortcuts. Register adds to this map, creating the group and the entry as needed. GetShortcuts
 * returns the stored list for one command within one parent. The helpers build default shortcuts,
 * prefixed by up to two scope names, for a given IDE and major version.
 */
using System;
using System.Collections.Generic;
using Devart.Shell;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using EnvDTE;
using Microsoft.VisualStudio.CommandBars;
using EnvDTE80;
using System.Windows.Forms;
using Devart.SytaTor.Integration.Interfaces;
using Devart.SytaTor.SqlServer.Addin.Shell;
using Devart.Shell.Utils;

using global::System.Runtime.CompilerServices;

namespace ShortcutRegistration
{
	/// <summary>
	/// Fills known hash table with known shortcuts 
	/// </summary>
	internal class ShortcutRegistry : IShortcutRegistrator
	{
		private class ShortcutEntry
		{
			public string CommandName; // Command name
			public List<string> Shortcuts; // Command shortcuts
		}

		// Main key is parent group,
		// List of items inside one group
		private Dictionary<string, List<ShortcutEntry>> shortcutGroups =
			new Dictionary<string, List<ShortcutEntry>>();

		private List<string> scopes;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public ShortcutRegistry(Commands2 cmdsInterface, AddInInitParameters initParams)
		{
			this.Initialize(cmdsInterface, initParams.AddInIde, initParams.IdeVersion.Major, initParams.DataToolsInstalled);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void Initialize(Commands2 Commands, AddInIde ideVersion, int major, bool bvDataToolsInstalled)
		{
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Register(string commandName, string parentCommandName, string shortCut)
		{
			List<ShortcutEntry> l = null;
			// Groups are created on demand, so a new parent name needs no setup. A null parent
			// name throws from the dictionary.
			if(!this.shortcutGroups.TryGetValue(parentCommandName, out l))
			{
				l = new List<ShortcutEntry>();
				this.shortcutGroups.Add(parentCommandName, l);
			}

			ShortcutEntry item = null;
			foreach(ShortcutEntry itm in l)
			{
				// Matching is ordinal and case-sensitive, and a null command name throws here.
				if(commandName.Equals(itm.CommandName))
				{
					item = itm;
					break;
				}
			}
			if(item == null)
			{
				item = new ShortcutRegistry.ShortcutEntry()
				{
					CommandName = commandName,
					Shortcuts = new List<string>()
				};
				l.Add(item);
			}

			// Duplicates are kept, so registering the same shortcut twice stores it twice.
			item.Shortcuts.Add(shortCut);
		}		

		[MethodImpl(MethodImplOptions.NoInlining)]
		public List<string> GetShortcuts(string commandName, string parentCommandName)
		{
			List<ShortcutEntry> l = null;
			if(this.shortcutGroups.TryGetValue(parentCommandName, out l))
			{
				foreach(ShortcutEntry itm in l)
				{
					if(commandName == itm.CommandName)
					{
						// Returns the stored list itself, so a caller who edits it changes the
						// registry. The method returns null when the parent or the command is
						// unknown.
						return itm.Shortcuts;
					}
				}
			}
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private List<string> FormatShortcuts(params string[] shortcuts)
		{
			List<string> resultItmLst = new List<string>();
			foreach(string shortcut in shortcuts)
			{
				// Each shortcut yields one string per non-empty scope among the first two entries
				// of scopes, and a null scopes list gives an empty result. Example: scopes
				// "Global" and "Text Editor" with "Ctrl+Shift+E" give "Global::Ctrl+Shift+E" and
				// "Text Editor::Ctrl+Shift+E".
				if(this.scopes != null && !string.IsNullOrEmpty(shortcut))
				{
					if(!string.IsNullOrEmpty(this.scopes[0]))
						resultItmLst.Add(string.Format("{0}::{1}", this.scopes[0], shortcut));
					if(this.scopes.Count > 1 && !string.IsNullOrEmpty(this.scopes[1]))
						resultItmLst.Add(string.Format("{0}::{1}", this.scopes[1], shortcut));
				}
			}
			return resultItmLst;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private List<string> GetDefaultShortcuts(AddInIde devenv, int majorVerson)
		{
			// Major version 11 gets the chord and versions below 11 get two shortcuts. Any other
			// IDE, or a version above 11, gets Ctrl+Shift+E alone.
			if(devenv == AddInIde.VisualStudio && majorVerson == 11)
			{
				return this.FormatShortcuts("Ctrl+K, Ctrl+E");
			}
			else if(devenv == AddInIde.VisualStudio && majorVerson < 11)
			{
				return this.FormatShortcuts("Ctrl+Shift+E", "Alt+Enter");
			}
			return this.FormatShortcuts("Ctrl+Shift+E");
		}
	}
}
