// Stand-in for the Devart.Diagram engine's diagram object and its options: it joins the model, controller and view services, makes controllers from its factory registry when a root model is set, routes links, prints its pages and holds add-ins.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Windows.Forms;

namespace Devart.Diagram
{
    public enum DiagramOptionsGroup { Options, Print, PrintPreview, View }

    public class OptionsChangeEventArgs : EventArgs
    {
        public OptionsChangeEventArgs(DiagramOptionsGroup group) { Group = group; }
        public DiagramOptionsGroup Group { get; }
    }

    public delegate void OptionsChangeEventHandler(object sender, OptionsChangeEventArgs eventArgs);

    /// <summary>Marks an option member that is kept with the settings.</summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class PersistentAttribute : Attribute { }

    public class ViewOptions
    {
        public bool WheelScale { get; set; } = true;
        public bool EnableGridSnap { get; set; } = true;
        public bool EnableShadows { get; set; } = true;
    }

    public enum PageMarkupMode { None, Lines, Numbers }

    public abstract class OptionsBase : ICloneable
    {
        public event OptionsChangeEventHandler Changed;
        protected abstract DiagramOptionsGroup Group { get; }
        protected void OnChanged() { Changed?.Invoke(this, new OptionsChangeEventArgs(Group)); }
        public object Clone()
        {
            var copy = (OptionsBase)MemberwiseClone();
            copy.Changed = null;
            return copy;
        }
    }

    /// <summary>The printed page: paper, orientation, margins, header and footer, overlaps.</summary>
    public class PageOptions : OptionsBase
    {
        private SizeD paperSize = new SizeD(850, 1100, MeasurementUnits.HundredthOfInchUnit);
        private SizeD topLeftMargins = new SizeD(50, 50, MeasurementUnits.HundredthOfInchUnit);
        private SizeD bottomRightMargins = new SizeD(50, 50, MeasurementUnits.HundredthOfInchUnit);
        private bool isLandscape;
        private string headerText, footerText = "Page &p of &P";

        protected override DiagramOptionsGroup Group => DiagramOptionsGroup.Print;
        public SizeD PaperSize { get { return paperSize; } set { paperSize = value; OnChanged(); } }
        public SizeD TopLeftMargins { get { return topLeftMargins; } set { topLeftMargins = value; OnChanged(); } }
        public SizeD BottomRightMargins { get { return bottomRightMargins; } set { bottomRightMargins = value; OnChanged(); } }
        public bool IsLandscape { get { return isLandscape; } set { isLandscape = value; OnChanged(); } }
        public string HeaderText { get { return headerText; } set { headerText = value; OnChanged(); } }
        public string FooterText { get { return footerText; } set { footerText = value; OnChanged(); } }
        /// <summary>The unit the page's measures are shown in.</summary>
        public MeasurementUnit MeasurementUnit { get; set; } = MeasurementUnits.PixelUnit;
        public Dimension HeaderMargin { get; set; }
        public Dimension FooterMargin { get; set; }
        public float HorizontalOverlap { get; set; }
        public float VerticalOverlap { get; set; }
    }

    public class PrintOptions : OptionsBase
    {
        private float printScale = 1;

        protected override DiagramOptionsGroup Group => DiagramOptionsGroup.PrintPreview;
        [Browsable(false)]
        public PrinterSettings PrinterSettings { get; set; } = new PrinterSettings();
        public float PrintScale { get { return printScale; } set { printScale = value; OnChanged(); } }
        public PageMarkupMode PageMarkupMode { get; set; }
        public bool FitToPages { get; set; }
        public int PagesToFitAcross { get; set; } = 1;
        public int PagesToFitDown { get; set; } = 1;
        public bool CenterImage { get; set; }
        public bool PrintGrid { get; set; }
    }

    public class DiagramOptions
    {
        public ViewOptions ViewOptions { get; } = new ViewOptions();
        public PageOptions PageOptions { get; set; } = new PageOptions();
        public PrintOptions PrintOptions { get; set; } = new PrintOptions();
    }

    public class PageMacroResolveEventArgs : EventArgs
    {
        public PageMacroResolveEventArgs(char macro) { Macro = macro; }
        public char Macro { get; }
        public string Value { get; set; }
    }

    /// <summary>Prints the diagram's work area over as many pages as its scale needs, with the page options' header and footer (macros after '&amp;': p page, P pages, others asked through PageMacroResolve).</summary>
    public class PrintService
    {
        private readonly Diagram diagram;

        public PrintService(Diagram diagram) { this.diagram = diagram; }

        public event EventHandler<PageMacroResolveEventArgs> PageMacroResolve;

        public string ResolveMacros(string text, int page, int pages)
        {
            if (string.IsNullOrEmpty(text))
                return string.Empty;
            var sb = new System.Text.StringBuilder();
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] != '&' || i + 1 >= text.Length) { sb.Append(text[i]); continue; }
                char macro = text[++i];
                if (macro == 'p') sb.Append(page);
                else if (macro == 'P') sb.Append(pages);
                else if (macro == '&') sb.Append('&');
                else
                {
                    var e = new PageMacroResolveEventArgs(macro);
                    PageMacroResolve?.Invoke(this, e);
                    sb.Append(e.Value ?? string.Empty);
                }
            }
            return sb.ToString();
        }

        public PrintDocument CreateDocument()
        {
            var document = new PrintDocument();
            var options = diagram.Options;
            document.PrinterSettings = options.PrintOptions.PrinterSettings;
            document.DefaultPageSettings.Landscape = options.PageOptions.IsLandscape;
            int page = 0;
            document.BeginPrint += (s, e) => page = 0;
            document.PrintPage += (s, e) =>
            {
                var area = diagram.ControllerService.RootController?.WorkArea ?? RectangleD.Empty;
                var bounds = e.MarginBounds;
                double scale = options.PrintOptions.PrintScale;
                int across = Math.Max(1, (int)Math.Ceiling(area.Width * scale / bounds.Width));
                int down = Math.Max(1, (int)Math.Ceiling(area.Height * scale / bounds.Height));
                int pages = across * down;
                int col = page % across, row = page / across;
                var g = e.Graphics;
                var state = g.Save();
                g.SetClip(bounds);
                g.TranslateTransform(bounds.Left, bounds.Top);
                var origin = new PointD(area.Left + col * bounds.Width / scale, area.Top + row * bounds.Height / scale);
                diagram.ViewService.DrawService.DiagramControl.PaintDiagram(g, origin, scale);
                g.Restore(state);
                var font = SystemFonts.DefaultFont;
                g.DrawString(ResolveMacros(options.PageOptions.HeaderText, page + 1, pages), font, Brushes.Black, bounds.Left, e.PageBounds.Top + 10);
                g.DrawString(ResolveMacros(options.PageOptions.FooterText, page + 1, pages), font, Brushes.Black, bounds.Left, bounds.Bottom + 10);
                page++;
                e.HasMorePages = page < pages;
            };
            return document;
        }

        public void Print()
        {
            using (var dialog = new PrintDialog { Document = CreateDocument(), UseEXDialog = true })
                if (dialog.ShowDialog() == DialogResult.OK)
                    dialog.Document.Print();
        }
    }

    public abstract class RouteAlgorithm
    {
        /// <summary>Sets the link's out and in points and its bends between the two models' bounds.</summary>
        public abstract void Route(LinkShape shape, RectangleD outBounds, RectangleD inBounds);
    }

    public class DirectRouteAlgorithm : RouteAlgorithm
    {
        public override void Route(LinkShape shape, RectangleD o, RectangleD i)
        {
            shape.OutPoint = new PointD(o.Left + o.Width / 2, o.Top + o.Height / 2);
            shape.InPoint = new PointD(i.Left + i.Width / 2, i.Top + i.Height / 2);
            shape.BendPoints = new PointD[0];
        }
    }

    /// <summary>Right-angled links: from the side of one model that faces the other, bent half way.</summary>
    public class AngleRouteAlgorithm : RouteAlgorithm
    {
        public override void Route(LinkShape shape, RectangleD o, RectangleD i)
        {
            bool rightwards = i.Left >= o.Right;
            double outX = rightwards ? o.Right : o.Left, inX = rightwards ? i.Left : i.Right;
            double outY = o.Top + o.Height / 2, inY = i.Top + i.Height / 2;
            shape.OutPoint = new PointD(outX, outY);
            shape.InPoint = new PointD(inX, inY);
            if (outY == inY)
                shape.BendPoints = new PointD[0];
            else
            {
                double midX = (outX + inX) / 2;
                shape.BendPoints = new[] { new PointD(midX, outY), new PointD(midX, inY) };
            }
        }
    }

    /// <summary>Straight links from the center of one model to the other's.</summary>
    public class StraightRouteAlgorithm : DirectRouteAlgorithm { }

    public class Router
    {
        public RouteAlgorithm ActiveAlgorithm { get; private set; } = new DirectRouteAlgorithm();
        public void ActivateRouteAlgorithm<T>() where T : RouteAlgorithm, new() { ActiveAlgorithm = new T(); }
        public void Route(LinkShape shape, RectangleD outBounds, RectangleD inBounds) { ActiveAlgorithm.Route(shape, outBounds, inBounds); }
    }

    public class LayoutService
    {
        private readonly System.Collections.Generic.List<Layout.ILayout> layouts = new System.Collections.Generic.List<Layout.ILayout>();
        private readonly ControllerService controllerService;

        public LayoutService(ControllerService controllerService) { this.controllerService = controllerService; }

        public Router Router { get; } = new Router();
        public Layout.ILayout ActiveLayout { get; private set; }

        public void RegisterLayout(Layout.ILayout layout) { layouts.Add(layout); }

        /// <summary>Makes the registered layout of the type the one that places the models.</summary>
        public void ActivateLayout<T>() where T : Layout.ILayout { ActiveLayout = layouts.OfType<T>().FirstOrDefault(); }

        /// <summary>Places all the root's models by the active layout; false when there is none or no root.</summary>
        public bool Layout()
        {
            var root = controllerService.ModelService.RootModel;
            if (ActiveLayout == null || root == null)
                return false;
            ActiveLayout.Layout(root.Children.ToArray());
            return true;
        }

        /// <summary>Places only the given models (new ones), below the models placed already.</summary>
        public void IncrementalLayout(IModel[] models)
        {
            var root = controllerService.ModelService.RootModel;
            if (ActiveLayout == null || root == null || models.Length == 0)
                return;
            double bottom = root.Children.Except(models).Where(m => m is LinkableModelBase).Select(m => ((LinkableModelBase)m).Bounds.Bottom).DefaultIfEmpty(0).Max();
            ActiveLayout.Layout(models);
            foreach (var model in models.OfType<LinkableModelBase>())
                model.Location = new PointD(model.Location.XValue, model.Location.YValue + bottom);
        }
    }

    public interface IAddIn
    {
        void Attach(Diagram diagram);
        void Detach();
    }

    public class Diagram : ServiceProviderBase, IDisposable
    {
        private ControllerFactoryRegistry controllerFactoryRegistry = GetDefaultControllerFactoryRegistry();
        private readonly System.Collections.Generic.List<IAddIn> addIns = new System.Collections.Generic.List<IAddIn>();

        public Diagram(string name)
        {
            Name = name;
            Options = new DiagramOptions();
            ModelService = new ModelService();
            ViewService = new ViewService(this);
            ControllerService = new ControllerService(this);
            PrintService = new PrintService(this);
            ModelService.RootModelChanged += (s, e) => ControllerService.SetRoot(ModelService.RootModel);
        }

        public string Name { get; }
        public DiagramOptions Options { get; }
        public ModelService ModelService { get; }
        public ViewService ViewService { get; }
        public ControllerService ControllerService { get; }
        public PrintService PrintService { get; }

        public ControllerFactoryRegistry ControllerFactoryRegistry
        {
            get { return controllerFactoryRegistry; }
            set { controllerFactoryRegistry = value; ControllerService.SetRoot(ModelService.RootModel); }
        }

        /// <summary>The engine's own actions: layout, select all, delete, expand and collapse.</summary>
        public static ActionCollection GetDefaultActionTypes()
        {
            return new ActionCollection { typeof(LayoutAction), typeof(SelectAllAction), typeof(DeleteAction), typeof(ExpandAction), typeof(CollapseAction),
                typeof(CopyAction), typeof(CutAction), typeof(PasteAction), typeof(EditAction), typeof(AutoRouteAction) };
        }

        public static ControllerFactoryRegistry GetDefaultControllerFactoryRegistry()
        {
            return new ControllerFactoryRegistry
            {
                { typeof(RootModel), typeof(RootController) },
                { typeof(LinkModel), typeof(LinkController) },
                { typeof(CommentModel), typeof(CommentController) },
                { typeof(LinkableModelBase), typeof(Controller) },
            };
        }

        public void RegisterAddIn(IAddIn addIn)
        {
            addIns.Add(addIn);
            addIn.Attach(this);
        }

        public void UnregisterAddIn(IAddIn addIn)
        {
            if (addIns.Remove(addIn))
                addIn.Detach();
        }

        public new void RemoveAllServices()
        {
            base.RemoveAllServices();
            ViewService.RemoveAllServices();
            ControllerService.RemoveAllServices();
        }

        public void Dispose()
        {
            foreach (var addIn in addIns.ToArray())
                UnregisterAddIn(addIn);
            ViewService.DrawService.DiagramControl.Dispose();
        }
    }
}

namespace Devart.Diagram.Overview
{
    /// <summary>A small picture of the whole diagram in the view's corner, hidden while the whole diagram fits the view.</summary>
    public class AutoHideableOverviewAddIn : OverviewAddIn
    {
        protected override bool IsWanted(bool diagramFits) { return !diagramFits; }

        /// <summary>The overview's frame colour and the icon in its corner.</summary>
        public Color BorderColor { get { return Border; } set { Border = value; } }
        public Image OverviewIcon { get { return Icon; } set { Icon = value; } }
    }

    /// <summary>A small picture of the whole diagram in the view's corner, with the visible part framed, shown while there is a diagram to show.</summary>
    public class OverviewAddIn : IAddIn
    {
        private Diagram diagram;
        private OverviewControl control;

        public bool IsShown => control != null && control.Visible;
        /// <summary>The diagram the overview shows; its palette's overview pen and colour mark the visible part.</summary>
        protected Diagram OverviewDiagram => diagram;
        internal Color Border = Color.Gray;
        internal Image Icon;

        public void Attach(Diagram diagram)
        {
            this.diagram = diagram;
            control = new OverviewControl(diagram, this) { Size = new Size(160, 120), Visible = false };
            var host = diagram.ViewService.DrawService.DiagramControl;
            host.Controls.Add(control);
            host.Resize += Update;
            host.Paint += Update;
        }

        public void Detach()
        {
            var host = diagram.ViewService.DrawService.DiagramControl;
            host.Resize -= Update;
            host.Paint -= Update;
            host.Controls.Remove(control);
            control.Dispose();
            control = null;
        }

        private void Update(object sender, EventArgs e)
        {
            var host = diagram.ViewService.DrawService.DiagramControl;
            var area = diagram.ControllerService.RootController?.WorkArea ?? RectangleD.Empty;
            double scale = diagram.ControllerService.InteractionService.ViewPortService.Scale;
            bool fits = area.IsEmpty || (area.Width * scale <= host.Width && area.Height * scale <= host.Height);
            bool shown = !area.IsEmpty && IsWanted(fits);
            control.Location = new Point(Math.Max(0, host.Width - control.Width - 4), Math.Max(0, host.Height - control.Height - 4));
            if (control.Visible != shown)
                control.Visible = shown;
            if (shown)
                control.Invalidate();
        }

        /// <summary>Whether the overview is to be shown (diagramFits: the whole diagram fits the view).</summary>
        protected virtual bool IsWanted(bool diagramFits) { return true; }

        private class OverviewControl : Control
        {
            private readonly Diagram diagram;
            private readonly OverviewAddIn addIn;

            public OverviewControl(Diagram diagram, OverviewAddIn addIn)
            {
                this.diagram = diagram;
                this.addIn = addIn;
                SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint, true);
                BackColor = Color.White;
            }

            protected override void OnPaint(PaintEventArgs e)
            {
                var area = diagram.ControllerService.RootController?.WorkArea ?? RectangleD.Empty;
                if (area.IsEmpty)
                    return;
                double scale = Math.Min(Width / area.Width, Height / area.Height);
                var host = diagram.ViewService.DrawService.DiagramControl;
                host.PaintDiagram(e.Graphics, area.Location, scale);
                var viewPort = diagram.ControllerService.InteractionService.ViewPortService;
                float x = (float)((viewPort.Location.XValue - area.Left) * scale), y = (float)((viewPort.Location.YValue - area.Top) * scale);
                var palette = diagram.ViewService.Palette;
                var frame = new RectangleF(x, y, (float)(host.Width / viewPort.Scale * scale), (float)(host.Height / viewPort.Scale * scale));
                using (var fill = new SolidBrush(palette.OverviewResponseColor))
                    e.Graphics.FillRectangle(fill, frame);
                e.Graphics.DrawRectangle(palette.OverviewResponsePen, frame.X, frame.Y, frame.Width, frame.Height);
                using (var border = new Pen(addIn.Border))
                    e.Graphics.DrawRectangle(border, 0, 0, Width - 1, Height - 1);
                if (addIn.Icon != null)
                    e.Graphics.DrawImage(addIn.Icon, Width - addIn.Icon.Width - 2, 2);
            }
        }
    }
}
