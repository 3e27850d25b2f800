/*
 * Mirrors a LinkBehavior's link font style and link color, storing them in fields while detached
 * and reading or writing the behavior once attached; Refresh pulls the live values and Attach
 * pushes the stored ones.
 */
using VelneNo.Syntax;
using System.Drawing;
using System.Security;

namespace VelneNo.Editor
{
	internal class FontStyleBinder
	{
		private LinkBehavior linkBehavior;

		private FontStyle style = Defaults.UnderlineStyle;

		/// <summary>
		/// Holds a color as text, since the FamilyName members read and write LinkColor; it
		/// defaults to the name of Defaults.NumberColor.
		/// </summary>
		private string familyName = Defaults.NumberColor.Name;

		public FontStyleBinder()
		{
		}

		public FontStyleBinder(LinkBehavior linkBehavior)
			: this()
		{
			this.linkBehavior = linkBehavior;
		}

		public virtual void Refresh()
		{
			if (linkBehavior != null)
			{
				style = this.Style();
				familyName = this.FamilyName();
			}
		}

		public virtual void Attach(LinkBehavior linkBehavior)
		{
			this.linkBehavior = linkBehavior;
			this.SetStyle(style);
			this.SetFamilyName(familyName);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public FontStyle Style()
		{
			if (linkBehavior == null)
			{
				return style;
			}
			return linkBehavior.LinkFontStyle();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetStyle(FontStyle value)
		{
			style = value;
			if (linkBehavior != null)
			{
				linkBehavior.LinkFontStyle(value);
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string FamilyName()
		{
			if (linkBehavior == null)
			{
				return familyName;
			}
			// LinkColor is turned into text here, the reverse of the ParseColor call in
			// SetFamilyName.
			return ColorText.ColorToText(linkBehavior.LinkColor());
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetFamilyName(string value)
		{
			familyName = value;
			if (linkBehavior != null)
			{
				linkBehavior.LinkColor(ColorText.ParseColor(value));
			}
		}
	}
}
