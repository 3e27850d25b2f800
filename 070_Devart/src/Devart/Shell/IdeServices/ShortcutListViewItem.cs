/*
 * Pairs a command name with an optional shortcut entry for display, and computes the key text and
 * context name each time they are read. Both return null when no entry was given.
 */
using System;
using System.Windows.Forms;

namespace Devart.Shell.IdeServices
{
	internal class ShortcutListViewItem
	{
		public ShortcutListViewItem(string command, IShortcutTableEntry shortcut)
		{
			Command = command;
			this.shortcut = shortcut;
		}

		public string Command { get; private set; }

		public string Shortcut
		{
			get
			{
				if (this.shortcut == null)
				{
					return null;
				}

				string keys = KeyStringConverter.Convert((Keys)this.shortcut.FirstKey, true);
				// A zero second key means a single-key shortcut; otherwise the two converted key
				// strings are joined by a comma.
				if (this.shortcut.SecondKey != 0)
				{
					keys += ", " + KeyStringConverter.Convert((Keys)this.shortcut.SecondKey, true);
				}

				return keys;
			}
		}

		public string Context
		{
			get
			{
				IShortcutContext context = null;
				// The context is looked up only while the command bar service is loaded; otherwise
				// Context returns null.
				if (this.shortcut != null && ServiceManager.IsServiceLoaded<ICommandBarService>())
				{
					context = ServiceManager.Shortcuts.Contexts[this.shortcut.Table.ContextName];
				}

				if (context == null)
				{
					return null;
				}

				return context.DisplayName;
			}
		}

		private IShortcutTableEntry shortcut;
	}
}
