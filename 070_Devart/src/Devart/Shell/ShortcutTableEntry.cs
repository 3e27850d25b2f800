/*
 * Binds one command to a first key and an optional second key forming a chord, and converts that
 * binding to and from a Shortcut XML element and display text. A KeysConverter and the display
 * names of Ctrl, Shift and Alt are static and shared by all entries, and are created by InitStatic
 * on first need. GetString serves both XML, using Keys enum names, and display, using converter
 * names and literal punctuation for OEM keys.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Devart.Shell;
using Devart.Shell.Common;

namespace Devart.Shell
{
	/// <summary>
	/// Represents a shortcut table entry.
	/// </summary>
	internal class ShortcutTableEntry : IShortcutTableEntry
	{
		private ICommand command;
		private Shortcut shortcutKey;
		private Shortcut alternateKey;
		/// <summary>
		/// Static converter shared by all entries; null until InitStatic runs, which is the signal
		/// both ReadXml and GetString check.
		/// </summary>
		private static KeysConverter keysConverter;
		private IShortcutTable table;
		/// <summary>
		/// Modifier names for display text, taken from the converter by DemangleKeyString.
		/// </summary>
		private static string altKeyString;
		private static string ctrlKeyString;
		private static string shiftKeyString;

		/// <summary>
		/// Initializes a new instance of the <see cref="ShortcutTableEntry"/> class.
		/// </summary>
		public ShortcutTableEntry(IShortcutTable table)
		{
			this.table = table;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ShortcutTableEntry"/> class.
		/// </summary>
		public ShortcutTableEntry(ICommand command, Shortcut shortcutKey, Shortcut alternateKey, IShortcutTable table)
		{
			this.command = command;
			this.shortcutKey = shortcutKey;
			this.alternateKey = alternateKey;
			this.table = table;
		}

		public ICommand Command
		{
			get
			{
				return this.command;
			}
		}

		public Shortcut FirstKey
		{
			get
			{
				return shortcutKey;
			}

			set
			{
				shortcutKey = value;
			}
		}

		public Shortcut SecondKey
		{
			get
			{
				return alternateKey;
			}

			set
			{
				alternateKey = value;
			}
		}

		public IShortcutTable Table
		{
			get
			{
				return this.table;
			}
		}

		public Object Clone()
		{
			return new ShortcutTableEntry(command, shortcutKey, alternateKey, table);
		}

		public bool ReadXml(XmlReader r)
		{
			// Locate command
			var name = r.GetAttribute("Name");
			var group = r.GetAttribute("Group");
			// An unknown command is only logged here; the keys are still parsed, but the return
			// value then rejects the entry.
			this.command = ServiceManager.Commands.FindCommand(name, group);
			if (this.command == null)
			{
				Tracer.WriteLine(String.Format("Command \"{0}:{1}\" was not found.", group, name));
			}


			// Locate shorcut keys
			var s = r.GetAttribute("FirstKey");
			// SecondKey is read only when FirstKey exists; otherwise both keys stay None.
			if (s != null)
			{
				if (keysConverter == null)
				{
					InitStatic();
				}
				this.shortcutKey = (Shortcut)keysConverter.ConvertFromString(s);
				s = r.GetAttribute("SecondKey");

				if (s != null)
				{
					this.alternateKey = (Shortcut)keysConverter.ConvertFromString(s);
				}
			}

			// Advances the reader past the start element, which for an empty Shortcut element
			// moves to the next sibling.
			r.Read();
			// The caller keeps the entry only when a command was found and a first key was given.
			return this.command != null && this.shortcutKey != Shortcut.None;
		}

		public void Save(XmlWriter writer)
		{
			writer.WriteStartElement("Shortcut");
			writer.WriteAttributeString("Name", command.Name);
			writer.WriteAttributeString("Group", command.Group);
			// The second key attribute is written only when set, and ReadXml leaves it None when
			// absent, so round trips keep single keys unchanged.
			writer.WriteAttributeString("FirstKey", GetString((Keys)FirstKey, false));
			if (this.alternateKey != Shortcut.None)
			{
				writer.WriteAttributeString("SecondKey", GetString((Keys)SecondKey, false));
			}

			writer.WriteEndElement();
		}

		public override string ToString()
		{
			// Produces the keys, a second chord key after ", " when present, and the context in
			// parentheses, using the context's display name when the command bar service is loaded
			// and knows the context.
			string result = GetString((Keys)FirstKey, true);
			if (this.alternateKey != Shortcut.None)
			{
				result = result + ", " + GetString((Keys)SecondKey, true);
			}
			var text = Table.ContextName;
			IShortcutContext shortcutContext = null;
			if (ServiceManager.IsServiceLoaded<ICommandBarService>())
				shortcutContext = ServiceManager.Shortcuts.Contexts[text];
			if (shortcutContext != null)
			{
				text = shortcutContext.DisplayName;
			}
			result = result + " (" + text + ")";
			return result;
		}

		public static string GetString(Keys keys, bool forDisplayName)
		{
			// Keys.None gives an empty string, so an entry with no first key shows as nothing.
			if (keys == Keys.None)
			{
				return string.Empty;
			}
			var stringBuilder = new StringBuilder();
			if (keysConverter == null)
			{
				InitStatic();
			}
			// Modifiers are written in the fixed order Control, Shift, Alt joined by '+'; for XML,
			// Ctrl+Shift+S becomes "Control+Shift+S".
			if ((keys & Keys.Control) != 0 || keys == Keys.ControlKey)
			{
				stringBuilder.Append(forDisplayName ? ShortcutTableEntry.ctrlKeyString : Keys.Control.ToString());
			}
			if ((keys & Keys.Shift) != 0 || keys == Keys.ShiftKey)
			{
				if (stringBuilder.Length > 0)
				{
					stringBuilder.Append('+');
				}

				stringBuilder.Append(forDisplayName ? ShortcutTableEntry.shiftKeyString : Keys.Shift.ToString());
			}

			if ((keys & Keys.Alt) != 0 || keys == Keys.Alt)
			{
				if (stringBuilder.Length > 0)
				{
					stringBuilder.Append('+');
				}
				stringBuilder.Append(forDisplayName ? ShortcutTableEntry.altKeyString : Keys.Alt.ToString());
			}

			// Clears all modifier bits so only the key code remains; a modifier-only value stops
			// after the modifier names.
			keys &= ~(Keys.Shift | Keys.Control | Keys.Alt | Keys.Modifiers);
			if (keys != Keys.None)
			{
				if (stringBuilder.Length > 0)
				{
					stringBuilder.Append('+');
				}

				if (forDisplayName)
				{
					switch (keys)
					{
						case Keys.OemPeriod:
							stringBuilder.Append('.');
							break;
						case Keys.OemQuotes:
							stringBuilder.Append('\'');
							break;
						case Keys.OemSemicolon:
							stringBuilder.Append(';');
							break;
						case Keys.Oemcomma:
							stringBuilder.Append(',');
							break;
						case Keys.Oemtilde:
							stringBuilder.Append('`');
							break;
						case Keys.OemMinus:
							// After a modifier prefix, which ends in '+', a space is written
							// before '-', so the minus key is set apart from that '+'.
							if (stringBuilder.Length > 0)
							{
								stringBuilder.Append(' ');
							}

							stringBuilder.Append('-');
							break;

						case Keys.OemQuestion:
							stringBuilder.Append('/');
							break;

						case Keys.OemPipe:
						case Keys.OemBackslash:
							stringBuilder.Append('\\');
							break;

						case Keys.OemOpenBrackets:
							stringBuilder.Append('[');
							break;

						case Keys.OemCloseBrackets:
							stringBuilder.Append(']');
							break;

						default:
							// Other keys use the converter's invariant-culture name, while the
							// modifier names above come from the current culture.
							stringBuilder.Append(ShortcutTableEntry.keysConverter.ConvertToString(null, CultureInfo.InvariantCulture, keys));
							break;
					}
				}
				else
				{
					stringBuilder.Append(keys.ToString());
				}
			}
			return stringBuilder.ToString();
		}

		/// <summary>
		/// Sets up the converter and the three modifier names together, so whenever the converter
		/// is non-null the names are set too.
		/// </summary>
		private static void InitStatic()
		{
			ShortcutTableEntry.keysConverter = new KeysConverter();
			ShortcutTableEntry.altKeyString = ShortcutTableEntry.DemangleKeyString(Keys.Alt);
			ShortcutTableEntry.ctrlKeyString = ShortcutTableEntry.DemangleKeyString(Keys.Control);
			ShortcutTableEntry.shiftKeyString = ShortcutTableEntry.DemangleKeyString(Keys.Shift);
		}

		/// <summary>
		/// Keeps the text before the first '+' in the converter's output for a modifier, or the
		/// whole text when it has no '+'.
		/// </summary>
		private static string DemangleKeyString(Keys keyValue)
		{
			var s = keysConverter.ConvertToString(keyValue);
			var num = s.IndexOf("+");
			if (num == -1)
			{
				return s;
			}
			return s.Substring(0, num);
		}

	}
}
