/*
 * One binding of a command to a first key and an optional second key within a table. It reads and
 * writes the Shortcut XML element, and renders keys either as enum names for files or as readable
 * text for display. A shared KeysConverter and the modifier names taken from it are created on
 * first use and kept in static fields. The display string appends the context's display name when
 * the command bar service is loaded.
 */
using System;
using System.Globalization;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Devart.Shell.Common.Utils;
using Devart.Shell.Common;

namespace Devart.Shell
{
	internal class ShortcutTableEntry : IShortcutTableEntry
	{
		/// <summary>
		/// Created lazily by InitKeysConverter on the first Load or KeyToString call. The three
		/// modifier names below depend on it.
		/// </summary>
		private static KeysConverter keysConverter;
		private static string AltKeyName, ShiftKeyName, ControlKeyName;

		private ICommand command;
		private Shortcut firstKey;
		private Shortcut secondKey;
		private IShortcutTable table;

		public ShortcutTableEntry(IShortcutTable table)
		{
			this.table = table;
		}
		public ShortcutTableEntry(ICommand command, Shortcut firstKey, Shortcut secondKey, IShortcutTable table)
		{
			this.command = command;
			this.firstKey = firstKey;
			this.secondKey = secondKey;
			this.table = table;
		}

		public ICommand Command
		{
			get 
			{ 
				return command; 
			}
		}
		public Shortcut FirstKey
		{
			get 
			{ 
				return firstKey; 
			}
			set
			{
				firstKey = value;
			}
		}
		public Shortcut SecondKey
		{
			get 
			{ 
				return secondKey; 
			}
			set
			{
				secondKey = value;
			}			
		}
		public IShortcutTable Table
		{
			get 
			{
				return table;
			}
		}
		public object Clone()
		{
			// The clone keeps this entry's table reference. ShortcutTable.Clone therefore yields
			// entries pointing at the source table.
			return new ShortcutTableEntry(this.command, this.firstKey, this.secondKey, this.table);
		}
		public bool Load(XmlReader reader)
		{
			string commandName = reader.GetAttribute("Name");
			string commandGroup = reader.GetAttribute("Group");
			command = ServiceManager.Commands.FindCommand(commandName, commandGroup);
			// A missing command is traced, but parsing continues so the reader still moves past
			// the element.
			if (command == null)
				Tracer.WriteLine(string.Format(CultureInfo.CurrentCulture, "Command \"{0}:{1}\" was not found.", commandGroup, commandName));

			string shortcutStr = reader.GetAttribute("FirstKey");
			if (shortcutStr != null)
			{
				if (keysConverter == null)
					InitKeysConverter();

				// KeysConverter returns a Keys value, which is cast to Shortcut. Save and ToString
				// cast back to Keys the same way. SecondKey is read only when FirstKey is present.
				firstKey = (Shortcut)keysConverter.ConvertFromString(shortcutStr);
				shortcutStr = reader.GetAttribute("SecondKey");
				if (shortcutStr != null)
				{
					secondKey = (Shortcut)keysConverter.ConvertFromString(shortcutStr);
				}			
			}
			// Moves the reader off this Shortcut element's start tag so ShortcutTable.Load's loop
			// sees the next node.
			reader.Read();
			return command != null && firstKey != Shortcut.None;
		}
		public void Save(XmlWriter writer)
		{
			writer.WriteStartElement("Shortcut");
			writer.WriteAttributeString("Name", command.Name);
			writer.WriteAttributeString("Group", command.Group);
			// Files use enum names rather than localized text. For example, Ctrl+Shift+S is
			// written as "Control+Shift+S", which ConvertFromString parses back on load.
			writer.WriteAttributeString("FirstKey", KeyToString((Keys)firstKey, false));
			if (secondKey != Shortcut.None)
			{
				writer.WriteAttributeString("SecondKey", KeyToString((Keys)secondKey, false));
			}
			writer.WriteEndElement();
		}
		public override string ToString()
		{
			string first =  KeyToString((Keys)firstKey, true);
			if (secondKey != Shortcut.None)
			{
				first += (", " + KeyToString((Keys)secondKey, true));
			}

			string contextDisplayName = Table.ContextName;
			IShortcutContext context = null;
			// The context display name is looked up only when the command bar service is loaded.
			// Otherwise the raw context name is shown.
			if (ServiceManager.IsServiceLoaded(typeof(ICommandBarService)))
			{
				context = ServiceManager.Shortcuts.Contexts[contextDisplayName];
			}
			if (context != null)
			{
				contextDisplayName = context.DisplayName;
			}
			
			first += (" (" + contextDisplayName + ")");
			return first;
		}		
		public static string KeyToString(Keys key, bool userLikeString)
		{
			if (key == Keys.None)
				return string.Empty;

			StringBuilder sb = new StringBuilder();
			
			if (keysConverter == null)
				InitKeysConverter();

			// Modifiers always come out in Control, Shift, Alt order, joined by '+', before the
			// key itself.
			if ((key & Keys.Control) != Keys.None || key == Keys.ControlKey)
				sb.Append(userLikeString ? ControlKeyName : Keys.Control.ToString());
			if ((key & Keys.Shift) != Keys.None|| key == Keys.ShiftKey)
			{
				if (sb.Length > 0)
					sb.Append('+');
				sb.Append(userLikeString ? ShiftKeyName : Keys.Shift.ToString());
			}
			if ((key & Keys.Alt) != Keys.None || key == Keys.Alt)
			{
				if (sb.Length > 0)
					sb.Append('+');
				sb.Append(userLikeString ? AltKeyName : Keys.Alt.ToString());
			}
			// Masking with KeyCode strips the modifier flags, leaving just the key to name after
			// the modifiers.
			key &= Keys.KeyCode;

			if (key != Keys.None)
			{
				if (sb.Length > 0)
					sb.Append('+');

				if (userLikeString)
				{
					switch (key)
					{							
						case Keys.OemPeriod: sb.Append('.'); break;
						case Keys.OemQuotes: sb.Append('\''); break;
						case Keys.OemSemicolon: sb.Append(';'); break;
						case Keys.Oemcomma: sb.Append(','); break;
						case Keys.Oemtilde: sb.Append('`'); break;
						// A space goes before '-' when modifiers precede it, so Ctrl with minus
						// reads "Ctrl+ -" with the localized Ctrl name.
						case Keys.OemMinus: 
						{
							if (sb.Length > 0)
								sb.Append(' ');
							sb.Append('-'); 
							break;
						}
						case Keys.OemQuestion: sb.Append('/'); break;
						case Keys.OemPipe: case Keys.OemBackslash: sb.Append('\\'); break;
						case Keys.OemOpenBrackets: sb.Append('['); break;
						case Keys.OemCloseBrackets: sb.Append(']'); break;
						// Keys without a case above are named by KeysConverter using the invariant
						// culture.
						default: sb.Append(keysConverter.ConvertToString(null, CultureInfo.InvariantCulture, key)); break;
					}   
				}
				else
				{
					sb.Append(key.ToString());
				}

			}
			
			
			return sb.ToString();
		}

		private static void InitKeysConverter()
		{
			// The converter must exist before GetModifierKeyName runs, since that method converts
			// through it.
			keysConverter = new KeysConverter();
			AltKeyName = GetModifierKeyName(Keys.Alt);
			ControlKeyName = GetModifierKeyName(Keys.Control);
			ShiftKeyName = GetModifierKeyName(Keys.Shift);
		}

		private static string GetModifierKeyName(Keys key) {
			string wholeName = keysConverter.ConvertToString(key);
			// If the converted text contains '+', only the part before the first '+' is kept as
			// the modifier's display name.
			int plusIndex = wholeName.IndexOf("+");
			if (plusIndex == -1) return wholeName;
			return wholeName.Substring(0,plusIndex);
		}
	}
}
