/*
 * Mirrors an EditorStyle's marker flags and three colors, keeping them in fields while detached
 * and reading or writing the style once attached. Colors are held as text and converted with
 * ColorText on every transfer; Refresh pulls the live values and Attach pushes the stored ones
 * onto a new style.
 */
using VelneNo.Syntax;
using System.Security;

namespace VelneNo.Editor
{
	internal class StyleBinder
	{
		private EditorStyle style;

		private MarkerFlags flags;

		private string textColorName = Defaults.ScrollBarColor.Name;

		/// <summary>
		/// Holds the highlight color as text; it starts as an empty string, while the other two
		/// colors start as the names of Defaults colors.
		/// </summary>
		private string filter = string.Empty;

		private string secondaryName = Defaults.ControlTextColor.Name;

		public StyleBinder()
		{
		}

		public StyleBinder(EditorStyle style)
			: this()
		{
			this.style = style;
		}

		public virtual void Refresh()
		{
			if (style != null)
			{
				flags = this.Flags();
				textColorName = this.TextColorName();
				filter = this.Filter();
				secondaryName = this.SecondaryName();
			}
		}

		public virtual void Attach(EditorStyle style)
		{
			// style is set before the setters so each one forwards; Attach(null) detaches and
			// keeps the stored values.
			this.style = style;
			this.SetFlags(flags);
			this.SetTextColorName(textColorName);
			this.SetFilter(filter);
			this.SetSecondaryName(secondaryName);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public MarkerFlags Flags()
		{
			if (style == null)
			{
				return flags;
			}
			return style.StyleFlags;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetFlags(MarkerFlags value)
		{
			flags = value;
			if (style != null)
			{
				style.StyleFlags = value;
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string TextColorName()
		{
			if (style == null)
			{
				return textColorName;
			}
			return ColorText.ColorToText(style.TextColor);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetTextColorName(string value)
		{
			textColorName = value;
			if (style != null)
			{
				style.TextColor = ColorText.ParseColor(value);
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string Filter()
		{
			if (style == null)
			{
				return filter;
			}
			// HighlightColor is turned into text here, the reverse of the ParseColor call in
			// SetFilter.
			return ColorText.ColorToText(style.HighlightColor);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetFilter(string value)
		{
			filter = value;
			if (style != null)
			{
				style.HighlightColor = ColorText.ParseColor(value);
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string SecondaryName()
		{
			if (style == null)
			{
				return secondaryName;
			}
			return ColorText.ColorToText(style.BorderColor);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetSecondaryName(string value)
		{
			secondaryName = value;
			if (style != null)
			{
				style.BorderColor = ColorText.ParseColor(value);
			}
		}
	}
}
