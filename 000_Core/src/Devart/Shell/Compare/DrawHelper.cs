using System;
using System.Drawing;

namespace Devart.Shell.Compare
{
	/// <summary>
	/// Drawing calls that never fail a paint: a missing image or pen is skipped, and a shape that GDI+
	/// can not draw (out of range coordinates) is left out instead of throwing.
	/// </summary>
	public static class DrawHelper
	{
		public static void SafeDrawLine(Graphics graphics, Pen pen, int x1, int y1, int x2, int y2)
		{
			if (graphics == null || pen == null)
				return;
			try { graphics.DrawLine(pen, x1, y1, x2, y2); }
			catch (OverflowException) { }
			catch (ArgumentException) { }
		}

		public static void SafeFillRectangle(Graphics graphics, Brush brush, int x, int y, int width, int height)
		{
			SafeFillRectangle(graphics, brush, new RectangleF(x, y, width, height));
		}

		public static void SafeFillRectangle(Graphics graphics, Brush brush, Rectangle rectangle)
		{
			SafeFillRectangle(graphics, brush, (RectangleF)rectangle);
		}

		public static void SafeFillRectangle(Graphics graphics, Brush brush, RectangleF rectangle)
		{
			if (graphics == null || brush == null || rectangle.Width <= 0 || rectangle.Height <= 0)
				return;
			try { graphics.FillRectangle(brush, rectangle); }
			catch (OverflowException) { }
			catch (ArgumentException) { }
		}

		public static void SafeDrawImageUnscaled(Graphics graphics, Image image, int x, int y)
		{
			if (graphics == null || image == null)
				return;
			try { graphics.DrawImageUnscaled(image, x, y); }
			catch (OverflowException) { }
			catch (ArgumentException) { }
		}
	}
}
