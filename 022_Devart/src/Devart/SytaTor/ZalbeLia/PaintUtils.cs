/*
 * Draws and measures text without mnemonic prefixes or padding, and builds, strokes and fills
 * rounded-rectangle paths. The Draw and Fill helpers build the path with GetRoundedRectangle,
 * switch the Graphics to anti-aliasing, then restore its old smoothing mode and dispose the path
 * even when drawing throws.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Devart.SytaTor.ZalbeLia.Core.Features.Common;

namespace Devart.SytaTor.ZalbeLia
{
    public static class PaintUtils
    {
        public static Size MeasureText(Graphics g, string text, Font font)
        {
            // NoPrefix keeps an ampersand as a literal character, and NoPadding drops the extra
            // side space, so measured sizes match what DrawString paints with the same flags. The
            // maxSize bound keeps the measurement from being limited.
            return TextRenderer.MeasureText(g, text, font, maxSize, TextFormatFlags.NoPrefix | TextFormatFlags.PreserveGraphicsClipping | TextFormatFlags.NoPadding);
        }

        public static void DrawString(Graphics g, string text, Font font, Rectangle bounds, Color color)
        {
            TextRenderer.DrawText(g, text, font, bounds, color, TextFormatFlags.NoPrefix | TextFormatFlags.PreserveGraphicsClipping | TextFormatFlags.NoPadding);
        }

        public static void DrawString(Graphics g, string text, Font font, Rectangle bounds, Color color, TextFormatFlags additionalFlags)
        {
            // Extra flags are added to the three fixed ones, which cannot be removed.
            TextRenderer.DrawText(g, text, font, bounds, color, TextFormatFlags.NoPrefix | TextFormatFlags.PreserveGraphicsClipping | TextFormatFlags.NoPadding | additionalFlags);
        }
        
        public static GraphicsPath GetRoundedRectangle(Rectangle rect, float cornerRadius)
        {
            // Passes Right and Bottom as the far corner, since the coordinate overload takes two
            // corners, not a width and height.
            return GetRoundedRectangle(rect.Left, rect.Top, rect.Right, rect.Bottom, cornerRadius);
        }

        public static GraphicsPath GetRoundedRectangle(float x1, float y1, float x2, float y2, float radius)
        {
            // Each corner is a quarter arc in a square twice the radius wide. Example: corners
            // (0,0) and (100,40) with radius 5 give 10-pixel squares, the top-right one starting
            // at x 90.
            float cornerSize = radius*2.0f;
            GraphicsPath path = new GraphicsPath();
            // Arcs are added clockwise from the top-left corner; CloseAllFigures joins them with
            // the straight edges.
            path.AddArc(x1, y1, cornerSize, cornerSize, 180, 90);
            path.AddArc(x2 - cornerSize, y1, cornerSize, cornerSize, 270, 90);
            path.AddArc(x2 - cornerSize, y2 - cornerSize, cornerSize, cornerSize, 0, 90);
            path.AddArc(x1, y2 - cornerSize, cornerSize, cornerSize, 90, 90);
            path.CloseAllFigures();
            return path;
        }

        public static void DrawRoundedRectangle(Graphics g, Pen pen, float x, float y, float width, float height, float radius)
        {
            // Width and height are turned into the far corner the path builder expects.
            GraphicsPath roundedRectangle = GetRoundedRectangle(x, y, x + width, y + height, radius);
            
            SmoothingMode oldSmoothMode = g.SmoothingMode;
            
            try
            {
                g.SmoothingMode = SmoothingMode.AntiAlias;
                g.DrawPath(pen, roundedRectangle);
            }
            finally
            {
                g.SmoothingMode = oldSmoothMode;
                roundedRectangle.Dispose();
            }
        }

        public static void FillRoundedRectangle(Graphics g, Brush brush, float x, float y, float width, float height, float radius)
        {
            GraphicsPath roundedRectangle = GetRoundedRectangle(x, y, x + width, y + height, radius);

            SmoothingMode oldSmoothMode = g.SmoothingMode;

            try
            {
                g.SmoothingMode = SmoothingMode.AntiAlias;
                g.FillPath(brush, roundedRectangle);
            }
            finally
            {
                g.SmoothingMode = oldSmoothMode;
                roundedRectangle.Dispose();
            }
        }

        public static void DrawRoundedRectangle(Graphics g, Pen pen, Rectangle rectangle, float radius)
        {
            DrawRoundedRectangle(g, pen, rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height, radius);
        }

        public static void FillRoundedRectangle(Graphics g, Brush brush, Rectangle rectangle, float radius)
        {
            FillRoundedRectangle(g, brush, rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height, radius);
        }

        /// <summary>
        /// Largest possible bounds, so MeasureText returns the text's natural size.
        /// </summary>
        private static readonly Size maxSize = new Size(int.MaxValue, int.MaxValue);
    }
}
