/*
 * Static helpers for text and rounded shapes. Text measuring and drawing share one set of
 * TextRenderer flags, so a measured size matches what is drawn. The rounded-rectangle helpers
 * build a closed path of four corner arcs. They then draw or fill it with antialiasing and restore
 * the caller's smoothing mode.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

namespace Devart.SytaTor.ZalbeLia {
    public static class PaintUtils {
        /// <summary>
        /// NoPrefix keeps '&amp;' as a literal character. PreserveGraphicsClipping honors the clip
        /// region already set on the Graphics. NoPadding drops the extra side margins, so
        /// MeasureText widths fit DrawString output exactly.
        /// </summary>
        private const TextFormatFlags textFormatFlags = TextFormatFlags.NoPrefix | TextFormatFlags.PreserveGraphicsClipping | TextFormatFlags.NoPadding;
        /// <summary>
        /// A proposed size so large that it never limits the measured result.
        /// </summary>
        private static readonly Size MaxSize = new Size(Int32.MaxValue, Int32.MaxValue);

        public static Size MeasureText(Graphics g, string text, Font font) {
            Size textSize = TextRenderer.MeasureText(g, text, font, MaxSize, textFormatFlags);

            return textSize;
        }

        public static void DrawString(Graphics g, string text, Font font, Rectangle bounds, Color color) {
            TextRenderer.DrawText(g, text, font, bounds, color, textFormatFlags);
        }

        /// <summary>
        /// Extra flags are ORed onto the base set. They can add behavior, such as EndEllipsis, but
        /// cannot remove any base flag.
        /// </summary>
        public static void DrawString(Graphics g, string text, Font font, Rectangle bounds, Color color, TextFormatFlags additionalFlags) {
            TextRenderer.DrawText(g, text, font, bounds, color, textFormatFlags | additionalFlags);
        }

        public static GraphicsPath GetRoundedRectangle(Rectangle rect, float cornerRadius) {
            // Converts to edge coordinates, with Right = X + Width and Bottom = Y + Height.
            return PaintUtils.GetRoundedRectangle(rect.Left, rect.Top, rect.Right, rect.Bottom, cornerRadius);
        }

        public static GraphicsPath GetRoundedRectangle(float x1, float y1, float x2, float y2, float radius) {
            // AddArc takes a bounding box, so the box side is the diameter. For example, radius 5
            // on a 0,0 to 100,40 rectangle gives r = 10, and the top-left arc sits in the box
            // 0,0,10,10.
            float r = radius * 2.0f;

            GraphicsPath path = new GraphicsPath();

            // The arcs go clockwise: top-left from 180°, top-right from 270°, bottom-right from
            // 0°, bottom-left from 90°, each sweeping 90°. The path joins consecutive arcs with
            // straight lines, which form the top, right and bottom edges.
            path.AddArc(x1, y1, r, r, 180, 90);
            path.AddArc(x2 - r, y1, r, r, 270, 90);
            path.AddArc(x2 - r, y2 - r, r, r, 0, 90);
            path.AddArc(x1, y2 - r, r, r, 90, 90);
            // Closing the figure adds the left edge from the bottom-left arc back to the start.
            path.CloseAllFigures();

            return path;
        }

        public static void DrawRoundedRectangle(Graphics g, Pen pen, float x, float y, float width, float height, float radius) {
            // The width and height are turned into right and bottom edges for the coordinate
            // overload.
            GraphicsPath path = PaintUtils.GetRoundedRectangle(x, y, x + width, y + height, radius);
            // The caller's mode is restored in finally, so the Graphics state is unchanged even if
            // DrawPath throws. The temporary path is disposed there too.
            SmoothingMode oldMode = g.SmoothingMode;

            try {
                g.SmoothingMode = SmoothingMode.AntiAlias;
                g.DrawPath(pen, path);
            } finally {
                g.SmoothingMode = oldMode;
                path.Dispose();
            }
        }

        public static void FillRoundedRectangle(Graphics g, Brush brush, float x, float y, float width, float height, float radius) {
            GraphicsPath path = PaintUtils.GetRoundedRectangle(x, y, x + width, y + height, radius);
            SmoothingMode oldMode = g.SmoothingMode;
            
            try {
                g.SmoothingMode = SmoothingMode.AntiAlias;
                g.FillPath(brush, path);
            } finally {
                g.SmoothingMode = oldMode;
                path.Dispose();
            }
        }

        public static void DrawRoundedRectangle(Graphics g, Pen pen, Rectangle rectangle, float radius) {
            DrawRoundedRectangle(g, pen, rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height, radius);
        }

        public static void FillRoundedRectangle(Graphics g, Brush brush, Rectangle rectangle, float radius) {
            FillRoundedRectangle(g, brush, rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height, radius);
        }
    }
}
