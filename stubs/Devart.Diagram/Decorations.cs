// Stand-in for the Devart.Diagram engine's link markers: a path made in the marker's own coordinates (its tip at the origin, pointing along +X), turned to the line's angle and moved to its point when drawn.
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Devart.Diagram
{
    public abstract class PathDecoration
    {
        private SizeD size = new SizeD(10, 10, MeasurementUnits.PixelUnit);

        protected PathDecoration(ViewService viewService) { ViewService = viewService; }

        public ViewService ViewService { get; }
        public MeasureConverter MeasureConverter => ViewService.Diagram.ControllerService.MeasureConverter;
        public Pen Pen { get; set; }
        public Brush Brush { get; set; }

        /// <summary>The path drawn; made again whenever the size changes.</summary>
        protected GraphicsPath Decoration { get; private set; }

        public SizeD Size
        {
            get { return size; }
            set { size = value; Decoration = CreateDecoration(); }
        }

        protected abstract GraphicsPath CreateDecoration();

        /// <summary>Turns by the angle (degrees) about the origin, then moves to the point.</summary>
        protected Matrix GetTransformMatrix(PointF point, float angle)
        {
            var matrix = new Matrix();
            matrix.Translate(point.X, point.Y);
            matrix.Rotate(angle);
            return matrix;
        }

        /// <summary>The corners of the marker's box at the point.</summary>
        public virtual PointF[] GetBoundaryPoints(PointF point, float angle)
        {
            SizeF s = Size.ToSizeF(MeasureConverter);
            var corners = new[] { new PointF(-s.Width, -s.Height / 2), new PointF(-s.Width, s.Height / 2), new PointF(0, -s.Height / 2), new PointF(0, s.Height / 2) };
            GetTransformMatrix(point, angle).TransformPoints(corners);
            return corners;
        }

        public virtual void DrawAtPoint(ICanvas canvas, PointF point, float angle)
        {
            if (Decoration == null)
                Decoration = CreateDecoration();
            using (var path = (GraphicsPath)Decoration.Clone())
            {
                path.Transform(GetTransformMatrix(point, angle));
                if (Brush != null)
                    canvas.UsedGraphics.FillPath(Brush, path);
                if (Pen != null)
                    canvas.UsedGraphics.DrawPath(Pen, path);
            }
        }
    }

    /// <summary>An arrowhead whose tip is the line's end.</summary>
    public class ArrowDecoration : PathDecoration
    {
        public ArrowDecoration(ViewService viewService) : base(viewService) { }

        protected override GraphicsPath CreateDecoration()
        {
            SizeF s = Size.ToSizeF(MeasureConverter);
            var path = new GraphicsPath();
            path.AddPolygon(new[] { new PointF(0, 0), new PointF(-s.Width, -s.Height / 2), new PointF(-s.Width, s.Height / 2) });
            return path;
        }
    }
}
