/*
 * Read-only cell of a quick-info table row holding text, an image index and a fore color; the
 * two-argument constructor sets the color to Color.Empty.
 */
using System.Drawing;

namespace Devart.SytaTor.ZalbeLia
{
	public class Cell
	{
		private string text;
		private int imageIndex;
		private Color foreColor;

		public Cell(string text, int imageIndex) : this(text, imageIndex, Color.Empty)
		{
		}

		public Cell(string text, int imageIndex, Color foreColor)
		{
			this.text = text;
			this.imageIndex = imageIndex;
			this.foreColor = foreColor;
		}

		public string Text
		{
			get { return text; }
		}

		public int ImageIndex
		{
			get { return imageIndex; }
		}

		public Color ForeColor
		{
			get { return foreColor; }
		}
	}
}
