/*
 * Holds the settings of one editor style: name, description, fore and back colors, font style and
 * whether the style is required. The shorter constructors chain to the full one with a Regular
 * font and not required.
 */
using System.Drawing;
using VelneNo.Common;

namespace VelneNo.Editor.Dialogs
{
	internal struct StyleEntry
	{
		public string Name;
		public string Description;
		public Color ForeColor;
		public Color BackColor;
		public FontStyle FontStyle;
		public bool IsRequired;

		public StyleEntry(string name, string description, Color foreColor, Color backColor, FontStyle fontStyle, bool isRequired)
		{
			Name = name;
			Description = description;
			ForeColor = foreColor;
			BackColor = backColor;
			FontStyle = fontStyle;
			IsRequired = isRequired;
		}

		public StyleEntry(string name, string description, Color foreColor) : this(name, description, foreColor, Color.Empty, System.Drawing.FontStyle.Regular, false)
		{
		}

		/// <summary>
		/// Unlike the other short forms, this one fills the foreground with the editor's window
		/// text color rather than taking it from the caller.
		/// </summary>
		public StyleEntry(string name, string description) : this(name, description, EditorDefaults.WindowTextColor, Color.Empty, System.Drawing.FontStyle.Regular, false)
		{
		}

		public StyleEntry(string name, string description, Color foreColor, Color backColor) : this(name, description, foreColor, backColor, System.Drawing.FontStyle.Regular, false)
		{
		}
	}
}
