// Stand-in for the Devart.Diagram engine's view: the Windows Forms control that draws the diagram's shapes with GDI+ (moved by the view port, scaled by the zoom) and turns mouse and keys into the diagram's events.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Devart.Diagram
{
    /// <summary>The diagram's colours, pens and brushes; brushes and pens by colour are made once and kept.</summary>
    public class DiagramPalette
    {
        private static readonly System.Collections.Generic.Dictionary<Color, SolidBrush> brushes = new System.Collections.Generic.Dictionary<Color, SolidBrush>();
        private readonly System.Collections.Generic.Dictionary<string, Pen> pens = new System.Collections.Generic.Dictionary<string, Pen>();

        public Color BackColor { get; set; } = Color.White;
        public Color ButtonFaceColor { get; set; } = SystemColors.Control;
        public Color SelectionColor { get; set; } = Color.FromArgb(40, 100, 230);
        public Color ForeColor { get; set; } = Color.Black;
        public Color GridColor { get; set; } = Color.FromArgb(224, 224, 224);
        public Color OverviewResponseColor { get; set; } = Color.FromArgb(51, 40, 100, 230);
        public Pen CenteredPen { get; } = new Pen(Color.Black);
        public Pen FocusPen { get; } = new Pen(Color.Black) { DashStyle = DashStyle.Dot };
        public Pen BackgroundFocusPen { get; } = new Pen(Color.White);
        public Pen ResizePen { get; } = new Pen(Color.Black);
        public Pen PrimaryResizePen { get; } = new Pen(Color.White);
        public Pen OverviewResponsePen { get; } = new Pen(Color.FromArgb(40, 100, 230));
        public SolidBrush ResizeBrush { get; } = new SolidBrush(Color.White);
        public SolidBrush FocusedPortBrush { get; } = new SolidBrush(Color.Black);

        /// <summary>The brush of a colour, kept for the program's run (callers do not dispose it).</summary>
        public static SolidBrush GetSolidBrush(Color color)
        {
            lock (brushes)
            {
                SolidBrush brush;
                if (!brushes.TryGetValue(color, out brush))
                    brushes[color] = brush = new SolidBrush(color);
                return brush;
            }
        }

        /// <summary>The colour with its saturation and brightness multiplied by the factors (kept within 0..1).</summary>
        public static Color GetModifiedColor(Color color, float saturationFactor, float brightnessFactor)
        {
            float h = color.GetHue(), sat = Math.Min(1, color.GetSaturation() * saturationFactor), l = Math.Min(1, color.GetBrightness() * brightnessFactor);
            float c = (1 - Math.Abs(2 * l - 1)) * sat, x = c * (1 - Math.Abs(h / 60 % 2 - 1)), m = l - c / 2;
            float r = 0, g = 0, b = 0;
            switch ((int)(h / 60) % 6)
            {
                case 0: r = c; g = x; break;
                case 1: r = x; g = c; break;
                case 2: g = c; b = x; break;
                case 3: g = x; b = c; break;
                case 4: r = x; b = c; break;
                default: r = c; b = x; break;
            }
            return Color.FromArgb(color.A, (int)Math.Round((r + m) * 255), (int)Math.Round((g + m) * 255), (int)Math.Round((b + m) * 255));
        }

        /// <summary>A pen of the width in pixels drawn along the middle of the outline.</summary>
        public Pen GetCenterPenPx(Color color, float width = 1) { return GetPen(color, width, PenAlignment.Center); }

        /// <summary>A pen of the width in pixels drawn inside the outline.</summary>
        public Pen GetInsetPenPx(Color color, float width = 1) { return GetPen(color, width, PenAlignment.Inset); }

        private Pen GetPen(Color color, float width, PenAlignment alignment)
        {
            string key = color.ToArgb() + "/" + width + "/" + alignment;
            Pen pen;
            if (!pens.TryGetValue(key, out pen))
                pens[key] = pen = new Pen(color, width) { Alignment = alignment };
            return pen;
        }
    }

    /// <summary>The palette under the name the view's other callers use; its GetSolidBrush is also called on the instance.</summary>
    public class Palette : DiagramPalette
    {
        public new SolidBrush GetSolidBrush(Color color) { return DiagramPalette.GetSolidBrush(color); }
    }

    public class FontHelper
    {
        public SizeD MeasureString(string text, Font font, StringFormat format)
        {
            using (var bitmap = new Bitmap(1, 1))
            using (var g = Graphics.FromImage(bitmap))
            {
                var size = g.MeasureString(text ?? string.Empty, font ?? SystemFonts.DefaultFont, int.MaxValue, format);
                return new SizeD(Math.Ceiling(size.Width), Math.Ceiling(size.Height));
            }
        }
    }

    public static class DiagramCursors
    {
        public static readonly Cursor Default = Cursors.Default;
        public static readonly Cursor DragHand = Cursors.SizeAll;
        public static readonly Cursor Hand = Cursors.Hand;
        public static readonly Cursor SizeAll = Cursors.SizeAll;
    }

    public class DiagramMouseEventArgs : EventArgs
    {
        public DiagramMouseEventArgs(MouseEventArgs e, PointD point, IShape shape)
        {
            Button = e.Button;
            Clicks = e.Clicks;
            Delta = e.Delta;
            Location = e.Location;
            Point = point;
            Shape = shape;
        }

        public MouseButtons Button { get; }
        public int Clicks { get; }
        public int Delta { get; }
        /// <summary>The point on the control.</summary>
        public Point Location { get; }
        /// <summary>The point in the diagram's world.</summary>
        public PointD Point { get; }
        public IShape Shape { get; }
        public bool Handled { get; set; }
    }

    public class ViewService : ServiceProviderBase
    {
        public ViewService(Diagram diagram)
        {
            Diagram = diagram;
            Palette = new Palette();
            FontHelper = new FontHelper();
            StaticResponseLayer = new StaticResponseLayer(this);
            DrawService = new DrawService(this);
        }

        public Diagram Diagram { get; }
        public DiagramOptions Options => Diagram.Options;
        public Palette Palette { get; }
        public FontHelper FontHelper { get; }
        public StaticResponseLayer StaticResponseLayer { get; }
        public DrawService DrawService { get; }
        public ViewUtils ViewUtils => viewUtils ?? (viewUtils = new ViewUtils(this));
        private ViewUtils viewUtils;
        /// <summary>The layer that holds the shapes shown while the mouse works (a link's target mark).</summary>
        public LayerShape DynamicResponseLayer => dynamicResponseLayer ?? (dynamicResponseLayer = new LayerShape(this, false));
        private LayerShape dynamicResponseLayer;

        /// <summary>The view's top left point and scale now.</summary>
        public ViewBookmark CurrentViewPort
        {
            get
            {
                var viewPort = Diagram.ControllerService.InteractionService.ViewPortService;
                return new ViewBookmark(viewPort.Location, viewPort.Scale);
            }
        }
    }

    public class DrawService
    {
        public DrawService(ViewService viewService)
        {
            ViewService = viewService;
            DiagramControl = new DiagramControl(this);
        }

        public ViewService ViewService { get; }
        public DiagramControl DiagramControl { get; }
        public event EventHandler<DiagramMouseEventArgs> MouseDown;
        public event EventHandler<DiagramMouseEventArgs> MouseMove;
        public event EventHandler<DiagramMouseEventArgs> MouseUp;

        /// <summary>The producer that takes the mouse now (the topmost active one).</summary>
        public object InteractionListener => ViewService.Diagram.ControllerService.InteractionService.ProducerService.ActiveProducer;

        public Cursor Cursor
        {
            get { return DiagramControl.Cursor; }
            set { DiagramControl.Cursor = value; }
        }

        private int updateCount;

        /// <summary>The view's zoom.</summary>
        public double Scale => ViewService.Diagram.ControllerService.InteractionService.ViewPortService.Scale;

        /// <summary>Holds the painting back until the last EndUpdate.</summary>
        public void BeginUpdate() { updateCount++; }

        public void EndUpdate()
        {
            if (updateCount > 0 && --updateCount == 0)
                Update();
        }

        public void Update() { if (updateCount == 0) DiagramControl.Invalidate(); }
        public void InvalidateShape(IShape shape) { DiagramControl.Invalidate(); }

        internal void RaiseMouseDown(DiagramMouseEventArgs e) { MouseDown?.Invoke(DiagramControl, e); }
        internal void RaiseMouseMove(DiagramMouseEventArgs e) { MouseMove?.Invoke(DiagramControl, e); }
        internal void RaiseMouseUp(DiagramMouseEventArgs e) { MouseUp?.Invoke(DiagramControl, e); }
    }

    /// <summary>The control the diagram is drawn on.</summary>
    public class DiagramControl : Control
    {
        private readonly DrawService drawService;
        private Controller hovered;
        private Controller pressed; // the controller the left button went down on, until a drag from it starts a link or the button goes up
        private Point pressedAt;
        private LinkInteractionHandler linking; // the link being drawn from the pressed controller

        public DiagramControl(DrawService drawService)
        {
            this.drawService = drawService;
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.Selectable, true);
            BackColor = Color.White;
            AllowDrop = true;
        }

        private Diagram Diagram => drawService.ViewService.Diagram;
        private ViewPortService ViewPort => Diagram.ControllerService.InteractionService.ViewPortService;

        /// <summary>Scroll bars are not drawn by this control; the view port moves by panning and keys.</summary>
        public void SetScrollBars(ScrollBar horizontal, ScrollBar vertical) { }

        public PointD ToWorld(Point p)
        {
            return new PointD(p.X / ViewPort.Scale + ViewPort.Location.XValue, p.Y / ViewPort.Scale + ViewPort.Location.YValue);
        }

        /// <summary>Paints every shape of the diagram and the response layers on a Graphics, in world coordinates moved by origin and scaled.</summary>
        public void PaintDiagram(Graphics g, PointD origin, double scale)
        {
            var state = g.Save();
            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.ScaleTransform((float)scale, (float)scale);
            g.TranslateTransform((float)-origin.XValue, (float)-origin.YValue);
            var canvas = new GdiCanvas(g);
            foreach (var controller in Diagram.ControllerService.Controllers)
            {
                var shape = controller.Shape;
                if (shape != null && shape.Visible)
                    shape.Paint(canvas);
            }
            foreach (var layer in drawService.ViewService.StaticResponseLayer.Layers)
                layer.Paint(canvas);
            drawService.ViewService.DynamicResponseLayer.Paint(canvas);
            g.Restore(state);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            PaintDiagram(e.Graphics, ViewPort.Location, ViewPort.Scale);
        }

        private DiagramMouseEventArgs Translate(MouseEventArgs e)
        {
            var world = ToWorld(e.Location);
            var controller = Diagram.ControllerService.HitTest(world);
            return new DiagramMouseEventArgs(e, world, controller?.Shape);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            Focus();
            var args = Translate(e);
            pressed = e.Button == MouseButtons.Left ? args.Shape?.Controller : null;
            pressedAt = e.Location;
            drawService.RaiseMouseDown(args);
            Diagram.ControllerService.InteractionService.ProducerService.MouseDown(args);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            var args = Translate(e);
            // a drag from a controller that draws links (a query column) starts a link from it
            if (pressed != null && linking == null && (Math.Abs(e.X - pressedAt.X) > SystemInformation.DragSize.Width || Math.Abs(e.Y - pressedAt.Y) > SystemInformation.DragSize.Height))
            {
                linking = pressed.GetInteractionHandler(null) as LinkInteractionHandler;
                pressed = null;
            }
            var controller = args.Shape?.Controller;
            if (controller != hovered)
            {
                hovered = controller;
                if (controller != null && !(controller is RootController))
                    controller.Execute(new MouseEnterCommand());
            }
            drawService.RaiseMouseMove(args);
            Diagram.ControllerService.InteractionService.ProducerService.MouseMove(args);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            var args = Translate(e);
            drawService.RaiseMouseUp(args);
            Diagram.ControllerService.InteractionService.ProducerService.MouseUp(args);
            LinkInteractionHandler link = linking;
            linking = null;
            pressed = null;
            if (link != null)
                link.Complete(args);
            else if (e.Button == MouseButtons.Left && FindButton(args.Shape, args.Point) is IButtonController button)
                button.PerformButtonClick();
            if (e.Button == MouseButtons.Right)
                Diagram.ControllerService.InteractionService.RaisePopup(e.Location);
        }

        /// <summary>The button among the shape's children (at any depth) that holds the point.</summary>
        private static Controller FindButton(IShape shape, PointD point)
        {
            if (!(shape is ShapeBase holder))
                return null;
            foreach (IShape child in holder.Children)
            {
                if (!child.Visible || !(child is ShapeBase c) || !c.WorldBounds.Contains(point))
                    continue;
                if (child.Controller is IButtonController)
                    return child.Controller;
                var inner = FindButton(child, point);
                if (inner != null)
                    return inner;
            }
            return null;
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            for (var c = hovered; c != null && (ModifierKeys & Keys.Control) == 0; c = c.Parent)
                if (c.IsCommandTypeSupported(typeof(ScrollContentCommand)) && c.Execute(new ScrollContentCommand(e.Delta / 4f)))
                    return;
            if (Diagram.Options.ViewOptions.WheelScale && (ModifierKeys & Keys.Control) != 0)
                ViewPort.SetScale(ViewPort.Scale * (e.Delta > 0 ? 1.25 : 0.8));
            else
                ViewPort.SetLocation(new PointD(ViewPort.Location.XValue, ViewPort.Location.YValue - e.Delta / ViewPort.Scale / 4));
        }

        /// <summary>Data dragged over the diagram or dropped on it (an explorer's table) goes to the root controller's handlers, which set the drop's effect.</summary>
        protected override void OnDragOver(DragEventArgs e)
        {
            base.OnDragOver(e);
            e.Effect = DragDropEffects.None;
            Diagram.ControllerService.RootController?.DisplayResponse(new DragDropCommand(e, ToWorld(PointToClient(new Point(e.X, e.Y)))));
        }

        protected override void OnDragEnter(DragEventArgs e) { OnDragOver(e); }

        protected override void OnDragDrop(DragEventArgs e)
        {
            base.OnDragDrop(e);
            Diagram.ControllerService.RootController?.Execute(new DragDropCommand(e, ToWorld(PointToClient(new Point(e.X, e.Y)))));
        }

        protected override bool IsInputKey(Keys keyData) { return true; }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            Diagram.ControllerService.InteractionService.KeyDown(e);
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);
            var focused = Diagram.ControllerService.SelectionService.FocusedController;
            if (focused != null && focused.IsCommandTypeSupported(typeof(KeyPressCommand)))
                focused.Execute(new KeyPressCommand(e));
        }
    }
}

namespace Devart.Diagram
{
    /// <summary>The editor of a shape's text in place on the diagram: its WinForms control.</summary>
    public interface ITextBox
    {
        System.Windows.Forms.Control EditorControl { get; }
    }

    /// <summary>Makes the in-place text editors; a diagram's view service holds one.</summary>
    public interface IInlineEditorFactory
    {
        ITextBox CreateTextBox();
    }
}
