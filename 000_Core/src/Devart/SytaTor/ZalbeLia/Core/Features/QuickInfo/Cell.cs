using System.Drawing;
using Devart.Windows.Forms.Drawing;

namespace Devart.SytaTor.ZalbeLia.Core.Features.QuickInfo
{
	/// <summary>
	/// One cell of a quick info row: its text, an optional image, and its colour (Color.Empty when
	/// it has none of its own).
	/// </summary>
	public class Cell
	{
		public Cell(string text, ImageResource image) : this(text, image, Color.Empty)
		{
		}

		public Cell(string text, ImageResource image, Color foreColor)
		{
			Text = text;
			Image = image;
			ForeColor = foreColor;
		}

		public string Text { get; private set; }

		public ImageResource Image { get; private set; }

		public Color ForeColor { get; private set; }
	}
}
