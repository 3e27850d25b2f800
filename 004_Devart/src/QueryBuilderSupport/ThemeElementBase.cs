using System;
using System.Drawing;
using Devart.SytaTor.Diagram.Theme;
using Devart.SytaTor.Resources;
using Devart.Diagram;
using Devart.Shell;

namespace QueryBuilderSupport
{
	/// <summary>
	/// Holds the fonts, colours, padding and border width a diagram element is drawn with;
	/// subclasses fill them in from the visual style service.
	/// </summary>
	internal abstract class ThemeElementBase : IThemeElement, IDisposable, ISkinable
	{
		/// <summary>
		/// Shared by every instance and created once in the static constructor, so instances must
		/// not dispose them.
		/// </summary>
		private static readonly Font DefaultHeaderFont;
		private static readonly Font DefaultTextFont;

		private Font headerFont;
		/// <summary>
		/// Left null unless a subclass sets it; HasCaptionFont reports whether one was set.
		/// </summary>
		private Font captionFont;
		private Font textFont;
		private Color backColor;
		private Color foreColor;
		private Color borderColor;
		private Color headerBackColor;
		private Dimension padding;
		private Color headerForeColor;
		private Color selectedBackColor;
		private Color selectedForeColor;
		private Color lineColor;
		private float borderWidth;

		public Font GetHeaderFont()
		{
			return headerFont;
		}

		protected void SetHeaderFont(Font value)
		{
			headerFont = value;
		}

		public Font GetCaptionFont()
		{
			return captionFont;
		}

		protected void SetCaptionFont(Font value)
		{
			captionFont = value;
		}

		public Font GetTextFont()
		{
			return textFont;
		}

		protected void SetTextFont(Font value)
		{
			textFont = value;
		}

		public bool HasCaptionFont()
		{
			return GetCaptionFont() != null;
		}

		public Color BackColor
		{
			get
			{
				return backColor;
			}
			protected set
			{
				backColor = value;
			}
		}

		public Color ForeColor
		{
			get
			{
				return foreColor;
			}
			protected set
			{
				foreColor = value;
			}
		}

		public Color GetBorderColor()
		{
			return borderColor;
		}

		protected void SetBorderColor(Color value)
		{
			borderColor = value;
		}

		public Color GetHeaderBackColor()
		{
			return headerBackColor;
		}

		protected void SetHeaderBackColor(Color value)
		{
			headerBackColor = value;
		}

		public Dimension GetPadding()
		{
			return padding;
		}

		protected void SetPadding(Dimension value)
		{
			padding = value;
		}

		public Color GetHeaderForeColor()
		{
			return headerForeColor;
		}

		protected void SetHeaderForeColor(Color value)
		{
			headerForeColor = value;
		}

		public Color GetSelectedBackColor()
		{
			return selectedBackColor;
		}

		protected void SetSelectedBackColor(Color value)
		{
			selectedBackColor = value;
		}

		public Color GetSelectedForeColor()
		{
			return selectedForeColor;
		}

		protected void SetSelectedForeColor(Color value)
		{
			selectedForeColor = value;
		}

		public Color GetLineColor()
		{
			return lineColor;
		}

		protected void SetLineColor(Color value)
		{
			lineColor = value;
		}

		public float GetBorderWidth()
		{
			return borderWidth;
		}

		protected void SetBorderWidth(float value)
		{
			borderWidth = value;
		}

		public abstract void UpdateVisualStyle(Devart.Shell.IVisualStyleService visualStyleService);

		/// <summary>
		/// Every element starts with the shared bold header font and regular text font; subclasses
		/// may replace them.
		/// </summary>
		public ThemeElementBase()
		{
			SetHeaderFont(DefaultHeaderFont);
			SetTextFont(DefaultTextFont);
		}

		/// <summary>
		/// Empty, so disposing an element never releases the shared default fonts.
		/// </summary>
		public void Dispose()
		{
		}

		static ThemeElementBase()
		{
			// Both defaults use the UI font family at 10 points, differing only in style.
			Font font = new Font(VisualStyleConstants.FontUI.FontFamily, 10f, FontStyle.Bold);
			DefaultHeaderFont = font;
			font = new Font(VisualStyleConstants.FontUI.FontFamily, 10f, FontStyle.Regular);
			DefaultTextFont = font;
		}
	}
}
