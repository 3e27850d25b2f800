/*
 * Holds one text line of a filter label: its caption and its position, fixed at construction.
 */
using System.Drawing;
using DevExpress.Skins;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.Utils.Frames;
using DevExpress.XtraEditors.ViewInfo;
namespace DevExpress.LegacyFiltering
{
	public class FilterLabelInfoTextLineViewInfo
	{
		string caption;
		int x, y, width, height;
		public FilterLabelInfoTextLineViewInfo(string text, int x, int y, int width, int height) {
			this.caption = text;
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}
		public string Text { get { return caption; } }
		public int X { get { return x; } }
		public int Y { get { return y; } }
		public int Width { get { return width; } }
		public int Height { get { return height; } }
		/// <summary>
		/// A new Rectangle is built on every read from X, Y, Width and Height.
		/// </summary>
		public Rectangle Bounds { get { return new Rectangle(X, Y, Width, Height); } }
	}
}
