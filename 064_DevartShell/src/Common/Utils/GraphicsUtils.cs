/*
 * Builds a closed rounded-rectangle outline from four straight edges and four quarter-circle
 * corner arcs, traced clockwise from the top edge; the caller owns the returned GraphicsPath and
 * should dispose it.
 */
using System.Drawing.Drawing2D;
using System.Runtime.CompilerServices;

namespace Devart.Shell.Common.Utils
{
    public static class GraphicsUtils
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static GraphicsPath CreateRoundedPath(int x, int y, int width, int height, int radius)
        {
            var graphicsPath = new GraphicsPath();
            graphicsPath.AddLine(x + radius, y, x + width - (radius * 2), y);
            // Each corner arc sits in a square of side 2*radius in its corner, e.g. x=0, y=0,
            // width=100, radius=10 gives the top-right square (80, 0, 20, 20), swept from 270 to
            // 360 degrees; GraphicsPath joins each segment to the previous one.
            graphicsPath.AddArc(x + width - (radius * 2), y, radius * 2, radius * 2, 270, 90);
            graphicsPath.AddLine(x + width, y + radius, x + width, (y + height) - (radius * 2));
            graphicsPath.AddArc(x + width - (radius * 2), y + height - (radius * 2), radius * 2, radius * 2, 0, 90);
            graphicsPath.AddLine(x + width - (radius * 2), y + height, x + radius, y + height);
            graphicsPath.AddArc(x, y + height - (radius * 2), radius * 2, radius * 2, 90, 90);
            graphicsPath.AddLine(x, y + height - (radius * 2), x, y + radius);
            graphicsPath.AddArc(x, y, radius * 2, radius * 2, 180, 90);
            graphicsPath.CloseFigure();
            return graphicsPath;
        }
    }
}
