/*
 * Holds page-band texts, position, two flags and a font while detached and mirrors them onto a
 * PageBand once attached: getters read the band when one is set, setters store and forward. The
 * font is kept as family name, size and style so it can be rebuilt. Refresh splits the band's
 * current font into those three fields, and Attach builds a fresh Font from them before pushing
 * the other values.
 */
using System.Drawing;
using System.Drawing.Printing;
using System.Security;
using System.Windows.Forms;

namespace VelneNo.Editor
{
	internal class FontSettingsBinder
	{
		private PageBand band;

		private string primaryText;

		private string secondaryText;

		private Point position;

		private bool active;

		/// <summary>
		/// Only SetFont writes this field; Attach builds its Font from the three fields below
		/// instead, so a Font set while detached is not what Attach pushes.
		/// </summary>
		private Font font;

		private string fontFamilyName;

		private float fontSize;

		private FontStyle fontStyle;

		private bool visible = true;

		/// <summary>
		/// These defaults give a 10 point regular font in the generic monospace family, so Attach
		/// can build a Font even when nothing was set.
		/// </summary>
		public FontSettingsBinder()
		{
			fontFamilyName = FontFamily.GenericMonospace.Name;
			fontSize = 10f;
			fontStyle = System.Drawing.FontStyle.Regular;
		}

		public FontSettingsBinder(PageBand band)
			: this()
		{
			this.band = band;
		}

		public virtual void Refresh()
		{
			if (band != null)
			{
				// The band's font is read three times, once per part, and each read goes to the
				// band, not to the font field.
				fontFamilyName = this.Font().Name;
				fontSize = this.Font().Size;
				fontStyle = this.Font().Style;
				primaryText = this.PrimaryText();
				position = this.Position();
				active = this.Active();
				secondaryText = this.SecondaryText();
				visible = this.Visible();
			}
		}

		public virtual void Attach(PageBand band)
		{
			this.band = band;
			// A new Font object is created on each Attach, for example monospace, 10, Regular when
			// nothing was changed.
			this.SetFont(new System.Drawing.Font(fontFamilyName, fontSize, fontStyle));
			this.SetPrimaryText(primaryText);
			this.SetPosition(position);
			this.SetActive(active);
			this.SetSecondaryText(secondaryText);
			this.SetVisible(visible);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string PrimaryText()
		{
			if (band == null)
			{
				return primaryText;
			}
			return band.avz();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetPrimaryText(string value)
		{
			primaryText = value;
			if (band != null)
			{
				band.av0(value);
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string SecondaryText()
		{
			if (band == null)
			{
				return secondaryText;
			}
			return band.av3();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetSecondaryText(string value)
		{
			secondaryText = value;
			if (band != null)
			{
				band.av4(value);
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public Point Position()
		{
			if (band == null)
			{
				return position;
			}
			return band.av9();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetPosition(Point value)
		{
			position = value;
			if (band != null)
			{
				band.awa(value);
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public bool Visible()
		{
			if (band == null)
			{
				return visible;
			}
			return band.awb();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetVisible(bool value)
		{
			visible = value;
			if (band != null)
			{
				band.awc(value);
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public bool Active()
		{
			if (band == null)
			{
				return active;
			}
			return band.awd();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetActive(bool value)
		{
			active = value;
			if (band != null)
			{
				band.awe(value);
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public Font Font()
		{
			if (band == null)
			{
				return font;
			}
			return band.av7();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetFont(Font value)
		{
			font = value;
			if (band != null)
			{
				band.av8(value);
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string FontFamilyName()
		{
			if (band == null)
			{
				return fontFamilyName;
			}
			return band.av7().Name;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetFontFamilyName(string value)
		{
			// Only the field changes; the band's font is not rebuilt until the next Attach, while
			// the getter still reports the band's current font name when attached.
			fontFamilyName = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public float FontSize()
		{
			if (band == null)
			{
				return fontSize;
			}
			return band.av7().Size;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetFontSize(float value)
		{
			// As with the family name, a new size takes effect only at the next Attach.
			fontSize = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public FontStyle FontStyle()
		{
			if (band == null)
			{
				return fontStyle;
			}
			return band.av7().Style;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetFontStyle(FontStyle value)
		{
			// As with family and size, a new style reaches the band only at the next Attach.
			fontStyle = value;
		}
	}
}
