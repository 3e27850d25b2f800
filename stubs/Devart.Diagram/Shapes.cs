// Stand-in for the Devart.Diagram engine's shapes: what a controller draws for its model with GDI+ (boxes with an image and text, links as lines through bend points, comments, selection and focus frames), in world coordinates.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Drawing.Drawing2D;

namespace Devart.Diagram
{
    /// <summary>What a shape paints on: the Graphics that the view has moved and scaled.</summary>
    public interface ICanvas
    {
        Graphics UsedGraphics { get; }
    }

    /// <summary>Draws in world coordinates on a Graphics that the view has moved and scaled.</summary>
    public class GdiCanvas : ICanvas
    {
        public GdiCanvas(Graphics graphics) { Graphics = graphics; }

        public Graphics Graphics { get; }

        public Graphics UsedGraphics => Graphics;

        public void DrawLines(Pen pen, PointD[] points)
        {
            if (points.Length < 2)
                return;
            var pts = new PointF[points.Length];
            for (int i = 0; i < points.Length; i++)
                pts[i] = points[i].ToPointF();
            Graphics.DrawLines(pen, pts);
        }

        public void FillRectangle(Color color, RectangleD r)
        {
            if (color.A == 0)
                return;
            using (var brush = new SolidBrush(color))
                Graphics.FillRectangle(brush, r.ToRectangleF());
        }

        public void DrawRectangle(Pen pen, RectangleD r)
        {
            var f = r.ToRectangleF();
            Graphics.DrawRectangle(pen, f.X, f.Y, f.Width, f.Height);
        }

        public void DrawString(string text, Font font, Color color, RectangleD r, StringFormat format)
        {
            using (var brush = new SolidBrush(color))
                Graphics.DrawString(text, font, brush, r.ToRectangleF(), format);
        }

        public void DrawImage(Image image, RectangleD r) { Graphics.DrawImage(image, r.ToRectangleF()); }
    }

    public interface IShape
    {
        Controller Controller { get; }
        PointD Location { get; set; }
        SizeD Size { get; set; }
        bool Visible { get; set; }
        string HintText { get; set; }
        PointD GetWorldLocation();
        bool HitTest(PointD worldPoint);
        void Paint(ICanvas canvas);
        void AddChild(IShape child);
        /// <summary>Starts a change of the shape's properties; the view is painted again at the last EndUpdate.</summary>
        void BeginUpdate();
        void EndUpdate();
        VisibilityMode VisibilityMode { get; set; }
        /// <summary>The edges of its parent the shape keeps its distance to when the parent is sized.</summary>
        System.Windows.Forms.AnchorStyles AnchorStyles { get; set; }
        ShapeAlignStyle AlignStyle { get; set; }
        System.Windows.Forms.Cursor Cursor { get; set; }
        ShapeSelectionMode SelectionMode { get; set; }
        /// <summary>The part of the shape a selection frame must cover to select it (with BOUND_INSIDE).</summary>
        float SelectionThreshold { get; set; }
    }

    /// <summary>When a shape is shown (the engine's versions name the kinds differently; each name stands here).</summary>
    public enum VisibilityMode { Visible, Always = Visible, FullyVisible = Visible, TOP = Visible, Stay, Automatic, AboveFollower, BOT }

    /// <summary>How a selection frame selects a shape: when it covers the shape's bounds (by SelectionThreshold), at the best match, or never.</summary>
    public enum ShapeSelectionMode { BOUND_INSIDE, BestMatch, None }

    public abstract class ShapeBase : TreeItem<IShape, Shape>, IShape
    {
        protected readonly ViewService viewService;
        private int updateCount;

        protected ShapeBase(ViewService service, Controller controller)
        {
            viewService = service;
            Controller = controller;
        }

        public Controller Controller { get; }
        public DrawService DrawService => viewService.DrawService;
        private PointD location = new PointD(0, 0);
        private SizeD size;

        public PointD Location
        {
            get { return location; }
            set { var old = location; location = value; OnLocationChanged(old); }
        }

        public SizeD Size
        {
            get { return size; }
            set { var old = size; size = value; AnchorChildren(old); OnSizeChanged(old); }
        }

        public VisibilityMode VisibilityMode { get; set; }
        public System.Windows.Forms.AnchorStyles AnchorStyles { get; set; } = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left;
        public ShapeAlignStyle AlignStyle { get; set; }
        public System.Windows.Forms.Cursor Cursor { get; set; }
        public ShapeSelectionMode SelectionMode { get; set; }
        public float SelectionThreshold { get; set; } = 1;
        public MeasureConverter MeasureConverter => Controller?.ControllerService.MeasureConverter;

        public void BeginUpdate() { updateCount++; }

        public void EndUpdate()
        {
            if (updateCount > 0 && --updateCount == 0 && viewService != null)
                viewService.DrawService.InvalidateShape(this);
        }

        /// <summary>Moves or sizes the children anchored to the right or bottom edge by the change of this shape's size.</summary>
        private void AnchorChildren(SizeD oldSize)
        {
            if (oldSize.IsEmpty || Children.Count == 0)
                return;
            double dx = size.WidthValue - oldSize.WidthValue, dy = size.HeightValue - oldSize.HeightValue;
            foreach (var child in Children)
            {
                var a = child.AnchorStyles;
                double x = child.Location.XValue, y = child.Location.YValue, w = child.Size.WidthValue, h = child.Size.HeightValue;
                if ((a & System.Windows.Forms.AnchorStyles.Right) != 0)
                {
                    if ((a & System.Windows.Forms.AnchorStyles.Left) != 0) w += dx; else x += dx;
                }
                if ((a & System.Windows.Forms.AnchorStyles.Bottom) != 0)
                {
                    if ((a & System.Windows.Forms.AnchorStyles.Top) != 0) h += dy; else y += dy;
                }
                child.Location = new PointD(x, y);
                child.Size = new SizeD(Math.Max(0, w), Math.Max(0, h));
            }
        }

        protected virtual void OnLocationChanged(PointD oldLocation) { }
        protected virtual void OnSizeChanged(SizeD oldSize) { }

        /// <summary>The region the shape's painting is kept inside; null for its bounds.</summary>
        public virtual Region GetClipRegion() { return null; }
        public bool Visible { get; set; } = true;
        public string HintText { get; set; }
        public IShape ParentShape { get; set; }
        public HighlightState HighlightState { get; set; }

        public PointD GetWorldLocation() { return ParentShape == null ? Location : (ParentShape is ShapeBase parent ? parent.ChildOrigin + parent.ChildOffset(this) : ParentShape.GetWorldLocation()) + Location; }
        /// <summary>Where the children's locations count from (a scrolled container's content moves by its scroll position).</summary>
        protected virtual PointD ChildOrigin => GetWorldLocation();
        /// <summary>How far the container moves the child from where the child's location places it (a list puts each below the ones before it).</summary>
        protected virtual PointD ChildOffset(ShapeBase child) => new PointD(0, 0);
        public PointD ToWorldPoint(PointD point) { return point.IsEmpty ? point : GetWorldLocation() + point; }
        public RectangleD WorldBounds => new RectangleD(GetWorldLocation(), Size);
        public virtual bool HitTest(PointD worldPoint) { return Visible && WorldBounds.Contains(worldPoint); }

        /// <summary>
        /// The engine's versions paint on the canvas interface (ICanvas) or on the GDI canvas: the view paints through
        /// Paint(ICanvas), which paints on the GDI canvas, where the stand-in's shapes draw, unless a shape paints there itself.
        /// </summary>
        public virtual void Paint(ICanvas canvas)
        {
            Paint(canvas as GdiCanvas ?? new GdiCanvas(canvas.UsedGraphics));
            foreach (IShape child in Children)
                if (child.Visible)
                    child.Paint(canvas);
        }

        /// <summary>Places a shape in this one (its location is relative to this one's); the children are painted after it.</summary>
        public override void AddChild(IShape child)
        {
            if (child is ShapeBase shape)
                shape.ParentShape = this;
            Children.Add(child);
        }

        public virtual void Paint(GdiCanvas canvas) { }
    }

    /// <summary>A box with an optional image above its text.</summary>
    public class RectangleShape : Shape
    {
        public RectangleShape(ViewService service, Controller controller) : base(service, controller) { }

        public Color BackColor { get; set; } = Color.Transparent;
        public Color BorderColor { get; set; } = Color.Empty;
        public Color ForeColor { get; set; } = Color.Black;
        public Image Image { get; set; }
        public string Text { get; set; }
        public Font Font { get; set; } = SystemFonts.DefaultFont;

        public override void Paint(GdiCanvas canvas)
        {
            var r = WorldBounds;
            if (BackColor.A != 0)
                using (var brush = new SolidBrush(BackColor))
                    InternalPaint(canvas, brush, null);
            if (Image != null)
                canvas.DrawImage(Image, r);
            if (!string.IsNullOrEmpty(Text))
                using (var format = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
                    canvas.DrawString(Text, Font, ForeColor, r, format);
            if (!BorderColor.IsEmpty)
                using (var pen = new Pen(BorderColor))
                    InternalPaint(canvas, null, pen);
        }

        /// <summary>Fills the shape with the brush and draws its outline with the pen (either may be null).</summary>
        protected virtual void InternalPaint(ICanvas canvas, Brush brush, Pen pen)
        {
            var f = WorldBounds.ToRectangleF();
            if (brush != null)
                canvas.UsedGraphics.FillRectangle(brush, f);
            if (pen != null)
                canvas.UsedGraphics.DrawRectangle(pen, f.X, f.Y, f.Width, f.Height);
        }
    }

    public class TextShape : RectangleShape
    {
        public TextShape(ViewService service, Controller controller) : base(service, controller) { BorderColor = Color.Empty; }

        public override void Paint(GdiCanvas canvas)
        {
            var r = WorldBounds;
            canvas.FillRectangle(BackColor, r);
            if (!string.IsNullOrEmpty(Text))
                canvas.DrawString(Text, Font, ForeColor, r, StringFormat.GenericDefault);
        }
    }

    /// <summary>
    /// How a shape is highlighted: not, under the mouse, or through its handle. The engine's versions name the same
    /// three states differently (the query builder's shapes use each set), so each name stands here.
    /// </summary>
    public enum HighlightState
    {
        None = 0,
        Unhighlight = None,
        Control = 1,
        Hover = Control,
        Highlight = Control,
        Highlighted = Control,
        Handle = 2,
        Called = Handle,
        HighlightContext = Handle
    }

    /// <summary>A shape that answers the mouse (check boxes, buttons): it paints itself by its HighlightState.</summary>
    public abstract class InteractionShape : ShapeBase
    {
        protected InteractionShape(ViewService service, Controller controller) : base(service, controller) { }

        /// <summary>A check box that is no button draws at its Location in its host shape's coordinates: the canvas is moved to the host's origin while it paints.</summary>
        public override void Paint(ICanvas canvas)
        {
            if (this is ButtonShapeBase || ParentShape == null)
            {
                base.Paint(canvas);
                return;
            }
            PointD origin = GetWorldLocation() - Location;
            Matrix transform = canvas.UsedGraphics.Transform;
            canvas.UsedGraphics.TranslateTransform((float)origin.XValue, (float)origin.YValue);
            base.Paint(canvas);
            canvas.UsedGraphics.Transform = transform;
        }
    }

    /// <summary>A shape made for a controller, or as a response of the kind it names (a selection or focus frame, a hover mark).</summary>
    public class Shape : ShapeBase
    {
        public Shape(ViewService service, Response response, Controller controller) : base(service, controller) { Response = response; }
        public Shape(ViewService service, Controller controller) : this(service, Response.None, controller) { }

        public Response Response { get; protected set; }
    }

    /// <summary>A panel with rounded corners (CornerRadius), filled and outlined along its path (ShapePath).</summary>
    public class RoundRectPanelShape : PanelShape
    {
        public RoundRectPanelShape(ViewService service, Response response, Controller controller) : base(service, response, controller) { }

        public Dimension CornerRadius { get; set; } = new Dimension(4);
        public Dimension RoundRadius { get { return CornerRadius; } set { CornerRadius = value; } }

        /// <summary>The panel's outline in world coordinates.</summary>
        public GraphicsPath ShapePath
        {
            get
            {
                RectangleF r = WorldBounds.ToRectangleF();
                float d = Math.Min(2 * (float)CornerRadius.ToPixels(), Math.Min(r.Width, r.Height));
                var path = new GraphicsPath();
                if (d <= 0)
                {
                    path.AddRectangle(r);
                    return path;
                }
                path.AddArc(r.X, r.Y, d, d, 180, 90);
                path.AddArc(r.Right - d, r.Y, d, d, 270, 90);
                path.AddArc(r.Right - d, r.Bottom - d, d, d, 0, 90);
                path.AddArc(r.X, r.Bottom - d, d, d, 90, 90);
                path.CloseFigure();
                return path;
            }
        }

        public override void Paint(GdiCanvas canvas)
        {
            if (!Visible)
                return;
            using (var brush = Color.A == 0 ? null : new SolidBrush(Color))
                InternalPaint(canvas, brush, Pen);
        }

        /// <summary>Fills the panel's path with the brush and draws it with the pen (either may be null).</summary>
        protected virtual void InternalPaint(GdiCanvas canvas, Brush paintBrush, Pen paintPen)
        {
            using (GraphicsPath path = ShapePath)
            {
                if (paintBrush != null)
                    canvas.UsedGraphics.FillPath(paintBrush, path);
                if (paintPen != null)
                    canvas.UsedGraphics.DrawPath(paintPen, path);
            }
        }
    }

    /// <summary>The shape of a scroll container: a box that clips its children to its bounds.</summary>
    public class ScrollContainerShape : RectangleShape
    {
        public ScrollContainerShape(ViewService service, Controller controller) : base(service, controller) { }

        public override Region GetClipRegion() { return new Region(WorldBounds.ToRectangleF()); }

        /// <summary>The thickness of a scroll bar (its arrows are as long as it is thick).</summary>
        public Dimension ScrollBarSize { get; set; } = new Dimension(12);
        /// <summary>How far the content is scrolled (pixels), left and up.</summary>
        public PointF ScrollPosition { get; set; }
        protected override PointD ChildOrigin => GetWorldLocation() - new PointD(ScrollPosition.X, ScrollPosition.Y);
        /// <summary>The content is a list (a table's column rows): each visible child stands below the visible ones before it.</summary>
        protected override PointD ChildOffset(ShapeBase child)
        {
            double y = 0;
            foreach (IShape before in Children.TakeWhile(c => c != child))
                y += before.Visible ? before.Size.HeightValue : 0;
            return new PointD(0, y);
        }
        /// <summary>The bar part under the mouse and the one pressed, each with its bar's direction.</summary>
        public bool HighlightedShapeVertical { get; set; }
        public ScrollCommandType HighlightedShapeType { get; set; }
        public bool IsPressedShapeVertical { get; set; }
        public ScrollCommandType PressedShapeType { get; set; }

        /// <summary>The content's extent: the children's far edges, at least the controller's AutoScrollMinSize.</summary>
        public SizeF ContentSize
        {
            get
            {
                var min = (Controller as ScrollContainerController)?.AutoScrollMinSize ?? new SizeD(0, 0);
                float w = (float)min.WidthValue, h = (float)min.HeightValue;
                foreach (IShape child in Children)
                {
                    w = Math.Max(w, (float)(child.Location.XValue + child.Size.WidthValue));
                    h = Math.Max(h, (float)(child.Location.YValue + child.Size.HeightValue));
                }
                return new SizeF(w, h);
            }
        }

        /// <summary>A bar shows where the content is longer than the box that way.</summary>
        public bool IsScrollbarVisible(bool vertical)
        {
            var box = WorldBounds.ToRectangleF();
            return vertical ? ContentSize.Height > box.Height : ContentSize.Width > box.Width;
        }

        /// <summary>The bar's world bounds (at the bottom or right edge) and its thumb's start and end along it, between the arrows.</summary>
        public void GetScrollBarBounds(bool vertical, out RectangleF bounds, out float thumbStart, out float thumbEnd)
        {
            var box = WorldBounds.ToRectangleF();
            float size = ScrollBarSize.ToFloat(MeasureConverter);
            bounds = vertical ? new RectangleF(box.Right - size, box.Top, size, box.Height) : new RectangleF(box.Left, box.Bottom - size, box.Width, size);
            float length = vertical ? box.Height : box.Width, content = vertical ? ContentSize.Height : ContentSize.Width;
            float track = Math.Max(0, length - 2 * size), offset = vertical ? ScrollPosition.Y : ScrollPosition.X;
            if (content <= 0 || track <= 0)
            {
                thumbStart = thumbEnd = size;
                return;
            }
            thumbStart = size + track * Math.Min(1, offset / content);
            thumbEnd = Math.Min(size + track, thumbStart + track * Math.Min(1, length / content));
        }
    }

    /// <summary>The parts of a scroll bar: the arrow at its start (scrolls back), the one at its end, and the track with its thumb.</summary>
    public enum ScrollCommandType
    {
        None,
        DecreaseWithCommand,
        IncreaseWithCommand,
        ColorStrip,
        MoveRightBottom = DecreaseWithCommand,
        MoveLeftTop = IncreaseWithCommand,
        ScrollAreaCenter = ColorStrip
    }

    /// <summary>A line of text that can end in an ellipsis where it does not fit.</summary>
    public class LabelShape : TextShape
    {
        public LabelShape(ViewService service, Controller controller) : base(service, controller) { }

        public bool EnableEllipsis { get; set; }

        public override void Paint(GdiCanvas canvas)
        {
            if (!EnableEllipsis)
            {
                base.Paint(canvas);
                return;
            }
            var r = WorldBounds;
            canvas.FillRectangle(BackColor, r);
            if (!string.IsNullOrEmpty(Text))
                using (var format = new StringFormat(StringFormatFlags.NoWrap) { Trimming = StringTrimming.EllipsisCharacter })
                    canvas.DrawString(Text, Font, ForeColor, r, format);
        }
    }

    /// <summary>A box that holds other shapes (a table's header, its collapse bands).</summary>
    public class PanelShape : RectangleShape
    {
        public PanelShape(ViewService service, Controller controller) : base(service, controller) { }
        public PanelShape(ViewService service, Response response, Controller controller) : base(service, controller) { Response = response; }

        /// <summary>The panel's fill (its back colour).</summary>
        public Color Color { get { return BackColor; } set { BackColor = value; } }
        /// <summary>The pen the panel's outline is drawn with (none: no outline but its border colour's).</summary>
        public Pen Pen { get; set; }

        public override void Paint(GdiCanvas canvas)
        {
            base.Paint(canvas);
            if (Pen != null)
                InternalPaint(canvas, null, Pen);
        }
    }

    /// <summary>An image drawn on what is under it (no back colour).</summary>
    public class TransparentImageShape : RectangleShape
    {
        public TransparentImageShape(ViewService service, Controller controller) : base(service, controller) { BackColor = Color.Transparent; }
    }

    /// <summary>A line from OutPoint through the bend points to InPoint (world points).</summary>
    public class LinkShape : ShapeBase
    {
        private Pen pen = new Pen(Color.Black, 1);

        public LinkShape(ViewService service, Controller controller) : base(service, controller) { }

        public Pen Pen { get { return pen; } set { pen = value ?? new Pen(Color.Black, 1); } }
        public PointD OutPoint { get; set; }
        public PointD InPoint { get; set; }
        public PointD[] BendPoints { get; set; } = new PointD[0];
        public Response State { get; set; }
        /// <summary>Markers drawn at the line's in end, out end and middle.</summary>
        public PathDecoration InDecoration { get; set; }
        public PathDecoration OutDecoration { get; set; }
        public PathDecoration CenterDecoration { get; set; }

        public PointD[] GetPoints()
        {
            var points = new List<PointD>();
            points.Add(ToWorldPoint(OutPoint));
            foreach (var p in BendPoints ?? new PointD[0])
                points.Add(ToWorldPoint(p));
            points.Add(ToWorldPoint(InPoint));
            return points.ToArray();
        }

        public override bool HitTest(PointD p)
        {
            if (!Visible || (OutPoint.IsEmpty && InPoint.IsEmpty))
                return false;
            var pts = GetPoints();
            double tolerance = Math.Max(3, pen.Width);
            for (int i = 1; i < pts.Length; i++)
                if (Distance(p, pts[i - 1], pts[i]) <= tolerance)
                    return true;
            return false;
        }

        private static double Distance(PointD p, PointD a, PointD b)
        {
            double dx = b.XValue - a.XValue, dy = b.YValue - a.YValue, len = dx * dx + dy * dy;
            double t = len == 0 ? 0 : Math.Max(0, Math.Min(1, ((p.XValue - a.XValue) * dx + (p.YValue - a.YValue) * dy) / len));
            double x = a.XValue + t * dx - p.XValue, y = a.YValue + t * dy - p.YValue;
            return Math.Sqrt(x * x + y * y);
        }

        public override void Paint(GdiCanvas canvas)
        {
            if (OutPoint.IsEmpty && InPoint.IsEmpty)
                return;
            var points = GetPoints();
            canvas.DrawLines(Pen, points);
            if (OutDecoration != null)
                OutDecoration.DrawAtPoint(canvas, points[0].ToPointF(), Angle(points[1], points[0]));
            if (InDecoration != null)
                InDecoration.DrawAtPoint(canvas, points[points.Length - 1].ToPointF(), Angle(points[points.Length - 2], points[points.Length - 1]));
            if (CenterDecoration != null)
            {
                // The middle of the middle segment.
                int i = points.Length / 2;
                PointD a = points[i - 1], b = points[i];
                CenterDecoration.DrawAtPoint(canvas, new PointF((float)(a.XValue + b.XValue) / 2, (float)(a.YValue + b.YValue) / 2), Angle(a, b));
            }
        }

        /// <summary>The direction from a to b in degrees.</summary>
        private static float Angle(PointD a, PointD b)
        {
            return (float)(Math.Atan2(b.YValue - a.YValue, b.XValue - a.XValue) * 180 / Math.PI);
        }
    }

    /// <summary>The selection of a link: the link's line drawn again in the palette's selection colour.</summary>
    public class LinkResponse : LinkShape
    {
        public LinkResponse(ViewService service, Response response, Controller controller) : base(service, controller)
        {
            State = response;
            Pen = new Pen(service.Palette.SelectionColor, 3);
        }
    }

    /// <summary>The selection or focus frame around a shape.</summary>
    public class FrameResponse : ShapeBase
    {
        public FrameResponse(ViewService service, Response response, Controller controller) : base(service, controller) { State = response; }

        public Response State { get; set; }
        /// <summary>Marks the frame's corners, where the shape is resized from.</summary>
        public bool ShowGrips { get; set; }

        public override void Paint(GdiCanvas canvas)
        {
            using (var pen = new Pen(viewService.Palette.SelectionColor, State == Response.Focus ? 1 : 2))
            {
                if (State == Response.Focus)
                    pen.DashStyle = DashStyle.Dot;
                var r = WorldBounds;
                canvas.DrawRectangle(pen, new RectangleD(r.Left - 2, r.Top - 2, r.Width + 4, r.Height + 4));
                if (ShowGrips)
                    foreach (var corner in new[] { new PointD(r.Left, r.Top), new PointD(r.Right, r.Top), new PointD(r.Left, r.Bottom), new PointD(r.Right, r.Bottom) })
                        canvas.FillRectangle(viewService.Palette.SelectionColor, new RectangleD(corner.XValue - 5, corner.YValue - 5, 6, 6));
            }
        }
    }

    /// <summary>A dotted focus frame with rounded corners around the controller's shape.</summary>
    public class RoundRectFocusResponse : FrameResponse
    {
        public RoundRectFocusResponse(ViewService service, Controller controller) : base(service, Response.Focus, controller) { }

        public override void Paint(GdiCanvas canvas)
        {
            var r = WorldBounds;
            var frame = new RectangleF((float)r.Left - 2, (float)r.Top - 2, (float)r.Width + 4, (float)r.Height + 4);
            float d = Math.Min(8f, Math.Min(frame.Width, frame.Height));
            using (var pen = new Pen(viewService.Palette.SelectionColor) { DashStyle = DashStyle.Dot })
            using (var path = new GraphicsPath())
            {
                if (d <= 0)
                    return;
                path.AddArc(frame.X, frame.Y, d, d, 180, 90);
                path.AddArc(frame.Right - d, frame.Y, d, d, 270, 90);
                path.AddArc(frame.Right - d, frame.Bottom - d, d, d, 0, 90);
                path.AddArc(frame.X, frame.Bottom - d, d, d, 90, 90);
                path.CloseFigure();
                canvas.UsedGraphics.DrawPath(pen, path);
            }
        }
    }

    public class RootShape : ShapeBase
    {
        public RootShape(ViewService service, Controller controller) : base(service, controller) { }
        public override bool HitTest(PointD worldPoint) { return true; }
        public override void Paint(GdiCanvas canvas) { }
    }

    /// <summary>A layer that holds one response shape a controller and paints them over the diagram.</summary>
    public class LayerShape : ShapeBase
    {
        private readonly Dictionary<Controller, IShape> shapes = new Dictionary<Controller, IShape>();
        private readonly bool single;

        public LayerShape(ViewService service, bool single) : base(service, null) { this.single = single; }

        public void Set(Controller controller, IShape shape)
        {
            if (single)
                shapes.Clear();
            shapes[controller] = shape;
        }

        public void Forget(Controller controller) { shapes.Remove(controller); }
        public void Clear() { shapes.Clear(); }
        public bool Contains(Controller controller) { return shapes.ContainsKey(controller); }

        public override void Paint(GdiCanvas canvas)
        {
            foreach (var shape in shapes.Values)
                if (shape.Visible)
                    shape.Paint(canvas);
            foreach (var shape in Children)
                if (shape.Visible)
                    shape.Paint(canvas);
        }

        public void RemoveChild(IShape child, bool dispose) { RemoveChild(child); }
    }

    public class StaticResponseLayer
    {
        public StaticResponseLayer(ViewService service)
        {
            SelectResponseLayer = new LayerShape(service, false);
            LinkSelectResponseLayer = new LayerShape(service, false);
            FocusResponseLayer = new LayerShape(service, true);
        }

        public LayerShape SelectResponseLayer { get; }
        public LayerShape LinkSelectResponseLayer { get; }
        public LayerShape FocusResponseLayer { get; }
        internal IEnumerable<LayerShape> Layers => new[] { LinkSelectResponseLayer, SelectResponseLayer, FocusResponseLayer };

        internal void Forget(Controller controller) { foreach (var l in Layers) l.Forget(controller); }
        internal void Clear() { foreach (var l in Layers) l.Clear(); }
    }

    /// <summary>Conversions between the control's points and the diagram's world.</summary>
    public class ViewUtils
    {
        private readonly ViewService viewService;

        public ViewUtils(ViewService viewService) { this.viewService = viewService; }

        /// <summary>The world point under a point of the screen.</summary>
        public PointD ScreenToWorldPoint(Point screenPoint)
        {
            var control = viewService.DrawService.DiagramControl;
            return control.ToWorld(control.PointToClient(screenPoint));
        }

        public RectangleF RectangleFromLocationAndSize(PointD location, SizeD size)
        {
            return new RectangleF(location.ToPointF(), new SizeF((float)size.WidthValue, (float)size.HeightValue));
        }

        public static PointD[] ToWorldPoints(ShapeBase shape, PointD[] points)
        {
            if (points == null)
                return null;
            var result = new PointD[points.Length];
            for (int i = 0; i < points.Length; i++)
                result[i] = shape.ToWorldPoint(points[i]);
            return result;
        }
    }
}
