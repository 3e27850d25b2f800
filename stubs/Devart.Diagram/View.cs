// Stand-in for the Devart.Diagram engine's view: the Windows Forms control that draws the diagram's shapes with GDI+ (moved by the view port, scaled by the zoom) and turns mouse and keys into the diagram's events.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Devart.Diagram
{
    public class Palette
    {
        public Color BackColor { get; set; } = Color.White;
        public Color ButtonFaceColor { get; set; } = SystemColors.Control;
        public Color SelectionColor { get; set; } = Color.FromArgb(40, 100, 230);
        public Color ForeColor { get; set; } = Color.Black;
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

        public void Update() { DiagramControl.Invalidate(); }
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

        public DiagramControl(DrawService drawService)
        {
            this.drawService = drawService;
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.Selectable, true);
            BackColor = Color.White;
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
            drawService.RaiseMouseDown(args);
            Diagram.ControllerService.InteractionService.ProducerService.MouseDown(args);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            var args = Translate(e);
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
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            if (Diagram.Options.ViewOptions.WheelScale && (ModifierKeys & Keys.Control) != 0)
                ViewPort.SetScale(ViewPort.Scale * (e.Delta > 0 ? 1.25 : 0.8));
            else
                ViewPort.SetLocation(new PointD(ViewPort.Location.XValue, ViewPort.Location.YValue - e.Delta / ViewPort.Scale / 4));
        }

        protected override bool IsInputKey(Keys keyData) { return true; }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            Diagram.ControllerService.InteractionService.KeyDown(e);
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
