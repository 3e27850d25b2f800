// Stand-in for the Devart.Diagram engine's safe drawing calls: a path, a rectangle or an image drawn on a diagram's canvas; a shape that GDI+ can not draw (out of range coordinates, a degenerate path) is left out instead of failing the paint.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace Devart.Diagram
{
    public static class DrawHelper
    {
        public static void SafeDrawPath(ICanvas canvas, Pen pen, GraphicsPath path)
        {
            SafeDrawPath(canvas.UsedGraphics, pen, path);
        }

        public static void SafeDrawPath(Graphics graphics, Pen pen, GraphicsPath path)
        {
            if (pen == null || path == null)
                return;
            try { graphics.DrawPath(pen, path); }
            catch (OverflowException) { }
            catch (ArgumentException) { }
        }

        public static void SafeDrawRectangle(ICanvas canvas, Pen pen, float x, float y, float width, float height)
        {
            if (pen == null)
                return;
            try { canvas.UsedGraphics.DrawRectangle(pen, x, y, width, height); }
            catch (OverflowException) { }
            catch (ArgumentException) { }
        }

        /// <summary>Draws the image's part into the parallelogram of the three points (upper-left, upper-right, lower-left).</summary>
        public static void SafeDrawImage(ViewService viewService, ICanvas canvas, Image image, PointF[] destination, Rectangle source, GraphicsUnit unit, ImageAttributes attributes)
        {
            if (image == null)
                return;
            try { canvas.UsedGraphics.DrawImage(image, destination, source, unit, attributes); }
            catch (OverflowException) { }
            catch (ArgumentException) { }
        }
    }
}
