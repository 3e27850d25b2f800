/*
 * Adapts skinned editor controls and theme colors to the diagram library's interfaces, and adds
 * custom diagram shapes and controllers. The scroll bar, overview and text box classes forward
 * calls to the library they wrap. DiagramThemeBase keeps a name-keyed registry of theme elements
 * that the collapse-button shapes look up while painting. The shadow panel and rounded label
 * shapes cache GraphicsPath and Region objects and rebuild or translate them when bounds or
 * location change. DiagramWatermark is a label hosted on the diagram control that shows itself
 * only while the bound root model has no children.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using Devart.SytaTor.Diagram.Shapes;
using Devart.SytaTor.Diagram.Theme;
using Devart.Diagram;
using Devart.Diagram.Overview;
using IScrollBar = Devart.Diagram.IScrollBar;
using Devart.Shell;
using Devart.Windows.Forms.XtraEditors;

namespace QueryProfiler.Controls
{
    /// <summary>
    /// Supplies the diagram's inline text editor. Each call builds a new MemoTextBox and keeps no
    /// reference to it, so disposing it is left to whoever receives it.
    /// </summary>
    internal class MemoInlineEditorFactory : IInlineEditorFactory
    {
        #region IInlineEditorFactory Members

        public ITextBox CreateTextBox()
        {
            return new MemoTextBox();
        }

        #endregion
    }

    /// <summary>
    /// Lets the skinned horizontal scroll bar stand in for the diagram's scroll bar. Control
    /// returns the bar itself, so the diagram can host it directly.
    /// </summary>
    internal class SkinnedHScrollBar : DevExpress.XtraEditors.HScrollBar, IScrollBar
    {
        #region IScrollBar Members

        public Control Control => this;

        /// <summary>
        /// The interface event maps straight onto the base control's Scroll event, so handlers
        /// attached through the interface receive the bar's own scroll notifications.
        /// </summary>
        event ScrollEventHandler IScrollBar.Scroll
        {
            add => base.Scroll += value;

            remove => base.Scroll -= value;
        }

        /// <summary>
        /// The interface needs only setters here; reads still go through the public properties
        /// inherited from the base class.
        /// </summary>
        int IScrollBar.Minimum
        {
            set => Minimum = value;
        }

        int IScrollBar.Maximum
        {
            set => Maximum = value;
        }

        int IScrollBar.Value
        {
            set => Value = value;
        }

        int IScrollBar.LargeChange
        {
            set => LargeChange = value;
        }

        bool IScrollBar.Enabled
        {
            get => Enabled;
            set => Enabled = value;
        }

        #endregion
    }


    /// <summary>
    /// Vertical counterpart of SkinnedHScrollBar, with the same forwarding rules.
    /// </summary>
    internal class SkinnedVScrollBar : DevExpress.XtraEditors.VScrollBar, IScrollBar
    {
        #region IScrollBar Members

        public Control Control => this;

        event ScrollEventHandler IScrollBar.Scroll
        {
            add => base.Scroll += value;

            remove => base.Scroll -= value;
        }

        int IScrollBar.Minimum
        {
            set => Minimum = value;
        }

        int IScrollBar.Maximum
        {
            set => Maximum = value;
        }

        int IScrollBar.Value
        {
            set => Value = value;
        }

        int IScrollBar.LargeChange
        {
            set => LargeChange = value;
        }

        bool IScrollBar.Enabled
        {
            get => Enabled;
            set => Enabled = value;
        }

        #endregion
    }

    /// <summary>
    /// Recolors the overview pane from the current visual style: the pen takes the diagram frame
    /// color and the fill takes the main color.
    /// </summary>
    internal class SkinnedOverviewAddIn : OverviewAddIn, ISkinable
    {
        #region ISkinable Members

        public void UpdateVisualStyle(IVisualStyleService style)
        {
            OverviewDiagram.ViewService.Palette.OverviewResponsePen.Color = style.GetColor(SkinColors.DiagramFrame);
            // Alpha 51 out of 255 makes the fill about 20% opaque, so the diagram content stays
            // visible through it.
            OverviewDiagram.ViewService.Palette.OverviewResponseColor = Color.FromArgb(51, style.GetColor(SkinColors.MainColor));
        }

        #endregion
    }


    /// <summary>
    /// Same recoloring as SkinnedOverviewAddIn, plus the border color and the toggle icon that only
    /// the auto-hiding variant has.
    /// </summary>
    internal class SkinnedAutoHideableOverviewAddIn : AutoHideableOverviewAddIn, ISkinable
    {
        #region ISkinable Members

        public void UpdateVisualStyle(IVisualStyleService style)
        {
            OverviewDiagram.ViewService.Palette.OverviewResponsePen.Color = style.GetColor(SkinColors.DiagramFrame);
            OverviewDiagram.ViewService.Palette.OverviewResponseColor = Color.FromArgb(51, style.GetColor(SkinColors.MainColor));
            BorderColor = style.GetColor(SkinColors.DiagramFrame);
            // The icon is fetched again from the shared image store on every style update, not
            // cached between updates.
            OverviewIcon = ServiceManager.Images.GetImage(3600);
        }

        #endregion
    }

    /// <summary>
    /// Base for diagram themes. It holds the colors and font that shapes read, plus a registry of
    /// named skin elements. Colors are recomputed from a visual style service, and the same update
    /// is passed on to every registered element.
    /// </summary>
    internal abstract class DiagramThemeBase : Devart.SytaTor.Diagram.Theme.IDiagramTheme, IDisposable
    {
        private Font font;

        private Color backColor;

        private Color foreColor;

        private Color gridColor;

        private Color _selectionBackColor;

        private Color _selectionBorderColor;

        private float _selectionBorderWidth;

        private Color _shadowColor;

        /// <summary>
        /// Maps element names to skin elements. Names are matched exactly and are case-sensitive,
        /// as the default string comparer is.
        /// </summary>
        private readonly Dictionary<string, Devart.SytaTor.Diagram.Theme.IThemeElement> _themeElements = new Dictionary<string, Devart.SytaTor.Diagram.Theme.IThemeElement>();

        /// <summary>
        /// Registry keys used by the constructor and by shapes that call GetElement, such as
        /// SkinnedCollapseButtonShape.
        /// </summary>
        public static readonly string CollapseButton = "CollapseButton";

        public static readonly string ScrollBar = "ScrollBar";

        public readonly static string CheckBox = "CheckBox";

        public Font Font
        {
            get => font;
            protected set => font = value;
        }

        public Color BackColor
        {
            get => backColor;
            protected set => backColor = value;
        }

        public Color ForeColor
        {
            get => foreColor;
            protected set => foreColor = value;
        }

        public Color GridColor
        {
            get => gridColor;
            protected set => gridColor = value;
        }

        public Color SelectionBackColor
        {
            get => _selectionBackColor;
            protected set => _selectionBackColor = value;
        }

        public Color SelectionBorderColor
        {
            get => _selectionBorderColor;
            protected set => _selectionBorderColor = value;
        }

        public float SelectionBorderWidth
        {
            get => _selectionBorderWidth;
            protected set => _selectionBorderWidth = value;
        }

        public Color ShadowColor
        {
            get => _shadowColor;
            protected set => _shadowColor = value;
        }

        /// <summary>
        /// Registers the three built-in skins before computing colors. UpdateCommonVisualStyle
        /// walks the registry, so skins registered later would miss this first style pass.
        /// </summary>
        public DiagramThemeBase(IVisualStyleService provider)
        {
            CollapseButtonSkin skin = new CollapseButtonSkin();
            RegisterElement(CollapseButton, skin);
            ScrollBarSkin scrollBarSkin = new ScrollBarSkin();
            RegisterElement(ScrollBar, scrollBarSkin);
            CheckBoxSkin checkBoxSkin = new CheckBoxSkin();
            RegisterElement(CheckBox, checkBoxSkin);
            UpdateCommonVisualStyle(provider);
        }

        /// <summary>
        /// Every registered element must implement IDisposable; the cast throws
        /// InvalidCastException for one that doesn't. Elements are disposed but the dictionary is
        /// not cleared.
        /// </summary>
        public void Dispose()
        {
            foreach (Devart.SytaTor.Diagram.Theme.IThemeElement value in _themeElements.Values)
            {
                ((IDisposable)value).Dispose();
            }
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException when the name is already registered, so each
        /// name can be registered only once.
        /// </summary>
        public void RegisterElement(string name, Devart.SytaTor.Diagram.Theme.IThemeElement element)
        {
            _themeElements.Add(name, element);
        }

        /// <summary>
        /// The indexer throws KeyNotFoundException for an unregistered name; callers get no null
        /// fallback.
        /// </summary>
        public Devart.SytaTor.Diagram.Theme.IThemeElement GetElement(string name)
        {
            return _themeElements[name];
        }

        /// <summary>
        /// Looks up by the type's simple name, without namespace. The element must therefore have
        /// been registered under exactly that class name.
        /// </summary>
        public Devart.SytaTor.Diagram.Theme.IThemeElement GetElement(Type type)
        {
            return GetElement(type.Name);
        }

        /// <summary>
        /// Derives every theme color from a few style colors, then refreshes each registered
        /// element with the same style.
        /// </summary>
        protected virtual void UpdateCommonVisualStyle(IVisualStyleService style)
        {
            BackColor = style.GetColor(SkinColors.DiagramBackground);
            ForeColor = style.GetColor(SkinColors.DiagramText);
            // Dark styles get a fixed mid-gray grid; light styles reuse the frame color.
            GridColor = style.IsDark ? Color.FromArgb(90, 90, 90) : style.GetColor(SkinColors.DiagramFrame);
            SelectionBorderColor = style.GetColor(SkinColors.DiagramHighLight);
            // Selection fill and shadow are the border and grid colors at alpha 100, roughly 39%
            // opaque. Because ShadowColor reads GridColor, GridColor must be assigned first.
            SelectionBackColor = Color.FromArgb(100, SelectionBorderColor);
            ShadowColor = Color.FromArgb(100, GridColor);
            SelectionBorderWidth = 1f;
            foreach (Devart.SytaTor.Diagram.Theme.IThemeElement value in _themeElements.Values)
            {
                value.UpdateVisualStyle(style);
            }
        }
    }

    /// <summary>
    /// Panel shape that can draw a rounded shadow over an explicit rectangle instead of its own
    /// bounds. While that rectangle is set, the base shadow is turned off, and the custom path
    /// moves with the shape.
    /// </summary>
    internal class ShadowPanelShape : DashedBorderPanelShape
    {
        /// <summary>
        /// Shadow location as passed to SetShadowBounds, kept so GetShadowBounds returns the same
        /// value the caller gave.
        /// </summary>
        private PointF round;

        /// <summary>
        /// Shadow rectangle with its location converted to parent coordinates. An empty value means
        /// no custom shadow is set.
        /// </summary>
        private RectangleF _resizeBounds;

        /// <summary>
        /// Cached rounded outline of _resizeBounds. It is null whenever no custom shadow rectangle
        /// is set.
        /// </summary>
        private GraphicsPath _shadowPath;

        public ShadowPanelShape(ViewService viewService, Controller controller)
          : this(viewService, Response.None, controller)
        {
        }

        public ShadowPanelShape(ViewService viewService, Response response, Controller controller)
          : base(viewService, response, controller)
        {
        }

        /// <summary>
        /// The bounds are widened by the shadow offset only when a custom shadow rectangle is set
        /// and the base class reports a shadow. In every other case the base bounds are used
        /// unchanged.
        /// </summary>
        public override RectangleF DrawBounds
        {
            get
            {
                // The overridden HasShadow() is true only when _resizeBounds is empty, so the
                // first two tests both mean that no custom shadow is set.
                if (HasShadow() || _resizeBounds.IsEmpty || !base.HasShadow())
                {
                    return base.DrawBounds;
                }
                return RectangleFHelper.Extend(base.DrawBounds, viewService.Options.ViewOptions.ShadowOffset.ToPointF(base.MeasureConverter));
            }
        }

        /// <summary>
        /// Combines the stored unconverted location with the size, matching what was last passed to
        /// SetShadowBounds.
        /// </summary>
        public RectangleF GetShadowBounds()
        {
            return new RectangleF(round, _resizeBounds.Size);
        }

        /// <summary>
        /// Stores the shadow rectangle in two forms and rebuilds the path inside a
        /// BeginUpdate/EndUpdate pair, so observers see a single change.
        /// </summary>
        public void SetShadowBounds(RectangleF value)
        {
            // Setting the same rectangle again returns early, which skips a path rebuild and the
            // update notification.
            if (round == value.Location && _resizeBounds.Size == value.Size)
            {
                return;
            }
            BeginUpdate();
            try
            {
                round = value.Location;
                // The location is turned into a unit point and mapped into parent coordinates, and
                // only that converted point goes into _resizeBounds. The size is copied unchanged.
                PointD pointD = new PointD(value.Location, viewService.MeasureConverter.ToUnit);
                ToParentPoint(ref pointD);
                _resizeBounds.Size = value.Size;
                _resizeBounds.Location = pointD.ToPointF(viewService.MeasureConverter);
                UpdateShadowPath();
            }
            finally
            {
                EndUpdate();
            }
        }

        /// <summary>
        /// The custom shadow is painted after the base panel, so it lands on top of the panel
        /// drawing.
        /// </summary>
        public override void Paint(ICanvas canvas)
        {
            base.Paint(canvas);
            if (_shadowPath != null && base.HasShadow())
            {
                DrawUtils.DrawShadow(viewService, canvas.UsedGraphics, _shadowPath);
            }
        }

        /// <summary>
        /// A custom shadow rectangle suppresses the panel's own shadow. Without this override both
        /// shadows would be drawn.
        /// </summary>
        protected override bool HasShadow()
        {
            if (_resizeBounds.IsEmpty)
            {
                return base.HasShadow();
            }
            return false;
        }

        /// <summary>
        /// Any bounds check rebuilds the path from the current _resizeBounds and radius, which
        /// picks up radius or unit changes.
        /// </summary>
        protected override void CheckBounds()
        {
            base.CheckBounds();
            UpdateShadowPath();
        }

        /// <summary>
        /// Instead of rebuilding the path, the cached path is translated by the move delta, and
        /// _resizeBounds is offset to match. For example, moving from (10,10) to (25,5) shifts both
        /// by (15,-5).
        /// </summary>
        protected override void OnLocationChanged(PointD oldValue)
        {
            base.OnLocationChanged(oldValue);
            if (_shadowPath != null)
            {
                PointF pointF = (base.Location - oldValue).ToPointF(base.MeasureConverter);
                using (Matrix matrix = new Matrix(1f, 0f, 0f, 1f, pointF.X, pointF.Y))
                {
                    _shadowPath.Transform(matrix);
                }
                // Keeping _resizeBounds in step matters because the next UpdateShadowPath rebuilds
                // the path from it.
                _resizeBounds.Offset(pointF);
            }
        }

        /// <summary>
        /// Disposes the old path first, so repeated rebuilds don't leak GDI handles.
        /// </summary>
        private void UpdateShadowPath()
        {
            if (_shadowPath != null)
            {
                _shadowPath.Dispose();
            }
            // An empty rectangle clears the path, which turns off both the custom shadow painting
            // and the DrawBounds expansion.
            if (_resizeBounds.IsEmpty)
            {
                _shadowPath = null;
            }
            else
            {
                _shadowPath = ViewUtils.GetRoundRect(_resizeBounds, base.RoundRadius.ToFloat(viewService.MeasureConverter));
            }
        }
    }

    /// <summary>
    /// Label shape with rounded corners. It fills and strokes a cached rounded path and clips
    /// content to a matching rounded region inset for the pen.
    /// </summary>
    internal class RoundedLabelShape : LabelShape
    {
        private Dimension _roundRadius;

        private Region _clientRegion;

        private GraphicsPath _graphicsPath;

        public RoundedLabelShape(ViewService viewService, Controller controller)
          : base(viewService, controller)
        {
            // Default corner radius is 2 pixels, and the path is built right away, so GetPath() is
            // never null once the object is constructed.
            _roundRadius = new Dimension(2.0, MeasurementUnits.PixelUnit);
            UpdatePath();
        }

        public Dimension GetRoundRadius()
        {
            return _roundRadius;
        }

        /// <summary>
        /// Changing the radius rebuilds both the outline path and the clip region inside one update
        /// bracket.
        /// </summary>
        public void SetRoundRadius(Dimension value)
        {
            BeginUpdate();
            try
            {
                _roundRadius = value;
                UpdatePath();
            }
            finally
            {
                EndUpdate();
            }
        }

        protected GraphicsPath GetPath()
        {
            return _graphicsPath;
        }

        private void SetPath(GraphicsPath value)
        {
            _graphicsPath = value;
        }

        /// <summary>
        /// Returns the rounded region made from ClientArea by the last UpdatePath call.
        /// </summary>
        public override Region GetClipRegion()
        {
            return _clientRegion;
        }

        /// <summary>
        /// The outline path is translated by the move delta instead of being rebuilt. A size
        /// change, by contrast, rebuilds it through OnSizeChanged.
        /// </summary>
        protected override void OnLocationChanged(PointD oldValue)
        {
            base.OnLocationChanged(oldValue);
            PointF pointF = (base.Location - oldValue).ToPointF(base.MeasureConverter);
            using (Matrix matrix = new Matrix(1f, 0f, 0f, 1f, pointF.X, pointF.Y))
            {
                GetPath().Transform(matrix);
            }
        }

        protected override void OnSizeChanged(SizeD oldValue)
        {
            base.OnSizeChanged(oldValue);
            UpdatePath();
        }

        /// <summary>
        /// Text is drawn on top of the background only in the None, Highlight and Reject states;
        /// other states get only what the base Paint draws.
        /// </summary>
        public override void Paint(ICanvas canvas)
        {
            base.Paint(canvas);
            Response response = base.State;
            if (response == Response.None || response == Response.Highlight || response == Response.Reject)
            {
                DrawHelper.SafeDrawString(viewService, canvas, base.Text, base.Font, viewService.Palette.GetSolidBrush(base.ForeColor), base.SelectBounds, CreateStringFormat());
            }
        }

        /// <summary>
        /// Rendering settings are changed only between Save and Restore, so the anti-aliasing and
        /// quality modes don't leak into later drawing on the same Graphics.
        /// </summary>
        protected override void InternalPaint(ICanvas canvas, Brush brush, Pen pen)
        {
            GraphicsState state = canvas.UsedGraphics.Save();
            try
            {
                canvas.UsedGraphics.SmoothingMode = SmoothingMode.AntiAlias;
                canvas.UsedGraphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                canvas.UsedGraphics.CompositingQuality = CompositingQuality.HighQuality;
                if (brush != null)
                {
                    canvas.UsedGraphics.FillPath(brush, GetPath());
                }
                if (pen != null)
                {
                    DrawHelper.SafeDrawPath(canvas, pen, GetPath());
                }
            }
            finally
            {
                canvas.UsedGraphics.Restore(state);
            }
        }

        /// <summary>
        /// Disposes the previous path before replacing it. The null-conditional covers the first
        /// call from the constructor.
        /// </summary>
        private void CreatePath(RectangleF bounds, float roundRadius)
        {
            GetPath()?.Dispose();
            SetPath(ViewUtils.GetRoundRect(bounds, roundRadius));
        }

        /// <summary>
        /// The outline uses the full radius, and the clip radius is shrunk by how far the pen
        /// reaches inward. Example: radius 2 px, a 1-px Center pen gives a 1.5 px clip radius, and
        /// an Inset pen gives 1 px.
        /// </summary>
        private void UpdatePath()
        {
            float num = _roundRadius.ToFloat(base.MeasureConverter);
            CreatePath(base.SelectBounds, num);
            if (Pen != null)
            {
                if (Pen.Alignment == PenAlignment.Center)
                {
                    num -= Pen.Width / 2f;
                }
                else if (Pen.Alignment == PenAlignment.Inset)
                {
                    num -= Pen.Width;
                }
            }
            // The old region is disposed before a new one is made; the temporary clip path is
            // disposed right after the region copies it.
            _clientRegion?.Dispose();
            using (GraphicsPath clipPath = ViewUtils.GetRoundRect(base.ClientArea, num))
            {
                _clientRegion = new Region(clipPath);
            }
        }

        private StringFormat CreateStringFormat()
        {
            return viewService.FontHelper.GetStringFormat(base.Multiline, base.EnableEllipsis, base.TextAlign, base.LineAlign);
        }
    }

    /// <summary>
    /// Collapse button drawn from the theme's CollapseButton skin: a bordered square with a
    /// triangular glyph, both colored by highlight state.
    /// </summary>
    internal class SkinnedCollapseButtonShape : CollapseButtonShape
    {
        public SkinnedCollapseButtonShape(ViewService viewService, Controller controller) : base(viewService, controller)
        {
        }

        /// <summary>
        /// The skin is fetched from the theme service on each call, so a restyled theme takes
        /// effect at the next paint. The as cast yields null if the registered element is another
        /// type.
        /// </summary>
        protected Devart.SytaTor.Diagram.Theme.CollapseButtonSkin GetSkin()
        {
            return viewService.GetService<Devart.SytaTor.Diagram.Theme.IDiagramTheme>().GetElement(DiagramThemeBase.CollapseButton) as Devart.SytaTor.Diagram.Theme.CollapseButtonSkin;
        }

        /// <summary>
        /// Insets the square by half a pixel on each side and shrinks it by a whole pixel, so the
        /// 1-px centered border is not clipped. Example: location (0,0), size 16x16 at one unit per
        /// pixel gives (0.5, 0.5, 15, 15).
        /// </summary>
        protected override void DrawBackground(ICanvas canvas, PointF location, SizeF size)
        {
            SizeF sizeF = new SizeD(1.0, 1.0, MeasurementUnits.PixelUnit).ToSizeF(base.MeasureConverter);
            RectangleF rectangleF = new RectangleF(location.X + sizeF.Width / 2f, location.Y + sizeF.Width / 2f, size.Width - sizeF.Width, size.Height - sizeF.Height);
            Color color = GetSkin().BackColor;
            Color borderColor = GetSkin().BorderColor;
            // Any nonzero HighlightState switches both fill and border to the highlight colors.
            if (base.HighlightState != 0)
            {
                color = GetSkin().BackColorHighlight;
                borderColor = GetSkin().BorderColorHightLight;
            }
            GraphicsState state = canvas.UsedGraphics.Save();
            canvas.UsedGraphics.SmoothingMode = SmoothingMode.AntiAlias;
            try
            {
                canvas.UsedGraphics.FillRectangle(viewService.Palette.GetSolidBrush(color), rectangleF);
                canvas.UsedGraphics.DrawRectangle(viewService.Palette.GetCenterPenPx(borderColor, 1f), rectangleF.X, rectangleF.Y, rectangleF.Width, rectangleF.Height);
            }
            finally
            {
                canvas.UsedGraphics.Restore(state);
            }
        }

        /// <summary>
        /// Builds a chevron-shaped triangle sized from the height and centers it in the button.
        /// Expanded buttons point up and collapsed buttons point down.
        /// </summary>
        protected override void DrawGlyph(ICanvas canvas, PointF location, SizeF size)
        {
            // Example for height 16: num = 4, num2 = 1 and num3 = 5, so the triangle is 10 wide
            // and 5 tall.
            float num = size.Height / 2f / 2f;
            float num2 = num / 2f / 2f;
            float num3 = num + num2;
            GraphicsPath graphicsPath = new GraphicsPath();
            Color color = ((base.HighlightState != 0) ? GetSkin().ForeColorHightlight : GetSkin().ForeColor);
            GraphicsState state = canvas.UsedGraphics.Save();
            try
            {
                canvas.UsedGraphics.SmoothingMode = SmoothingMode.AntiAlias;
                // Centering offsets: for a 16x16 button, num4 = (16 - 10) / 2 = 3 and num5 = (16 -
                // 5) / 2 = 5.5.
                float num4 = (size.Width - 2f * num3) / 2f;
                float num5 = (size.Height - num3) / 2f;
                graphicsPath.StartFigure();
                if (!base.IsCollapsed)
                {
                    graphicsPath.AddLines(new PointF[3]
                    {
                        new PointF(0f, size.Height),
                        new PointF(num3, size.Height - num3),
                        new PointF(2f * num3, size.Height)
                    });
                    // The expanded triangle is built against the bottom edge, so num5 is negated
                    // to lift it. Translating by -5.5 moves its y range from 11..16 to 5.5..10.5,
                    // the same band the collapsed triangle gets.
                    num5 *= -1f;
                }
                else
                {
                    graphicsPath.AddLines(new PointF[3]
                    {
                        new PointF(0f, 0f),
                        new PointF(num3, num3),
                        new PointF(2f * num3, 0f)
                    });
                }
                graphicsPath.CloseFigure();
                // The translation is undone by Restore in the finally block, which also disposes
                // the path built outside using.
                canvas.UsedGraphics.TranslateTransform(location.X + num4, location.Y + num5);
                SolidBrush brush = viewService.Palette.GetSolidBrush(color);
                canvas.UsedGraphics.FillPath(brush, graphicsPath);
            }
            finally
            {
                canvas.UsedGraphics.Restore(state);
                graphicsPath.Dispose();
            }
        }
    }

    /// <summary>
    /// Collapse control whose glyph is a right-pointing triangle when collapsed and a lower-right
    /// corner triangle when expanded. It keeps the base class's background and skin.
    /// </summary>
    internal class SkinnedCollapseCrossShape : SkinnedCollapseButtonShape
    {
        public SkinnedCollapseCrossShape(ViewService viewService, Controller controller) : base(viewService, controller)
        {
        }

        /// <summary>
        /// Both axes are measured from size.Height, so the glyph assumes a square button.
        /// </summary>
        protected override void DrawGlyph(ICanvas canvas, PointF location, SizeF size)
        {
            // Height is halved step by step. For the 11-pixel size the cross controller sets: num
            // = 5.5, num2 = 2.75, num3 = 1.375 and num4 = 0.6875.
            float num = size.Height / 2f;
            float num2 = num / 2f;
            float num3 = num2 / 2f;
            float num4 = num3 / 2f;
            Color color = ((base.HighlightState != 0) ? GetSkin().ForeColorHightlight : GetSkin().ForeColor);
            GraphicsState state = canvas.UsedGraphics.Save();
            try
            {
                canvas.UsedGraphics.SmoothingMode = SmoothingMode.AntiAlias;
                using GraphicsPath graphicsPath = new GraphicsPath();
                // With height 11 the collapsed points are (3.44, 1.38), (3.44, 9.63) and (7.56,
                // 5.5), a triangle pointing right.
                if (base.IsCollapsed)
                {
                    graphicsPath.AddLines(new PointF[3]
                    {
                        new PointF(num2 + num4, num3),
                        new PointF(num2 + num4, size.Height - num3),
                        new PointF(num + num3 + num4, num)
                    });
                }
                else
                {
                    // With height 11 the expanded points are (2.75, 8.25), (8.25, 8.25) and (8.25,
                    // 2.75), a right triangle in the lower-right corner.
                    graphicsPath.AddLines(new PointF[3]
                    {
                        new PointF(num2, size.Height - num2),
                        new PointF(size.Height - num2, size.Height - num2),
                        new PointF(size.Height - num2, num2)
                    });
                }
                graphicsPath.CloseFigure();
                // Points are relative to the button, so only the location offset is applied.
                // Restore undoes it afterward.
                canvas.UsedGraphics.TranslateTransform(location.X, location.Y);
                canvas.UsedGraphics.FillPath(viewService.Palette.GetSolidBrush(color), graphicsPath);
            }
            finally
            {
                canvas.UsedGraphics.Restore(state);
            }
        }
    }

    /// <summary>
    /// Label placed on the diagram control that shows only while the bound root model has no
    /// children. It stays behind sibling controls, stays centered in its parent, and passes focus
    /// on to the parent.
    /// </summary>
    internal class DiagramWatermark : DLabelControl
    {
        private Control _parentControl;

        private readonly Diagram _diagram;

        private bool _shown;

        private bool _modelSubscribed;

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        protected static extern int SendMessage(nint hWnd, int msg, nint wParam, nint lParam);

        /// <summary>
        /// Enables HTML formatting in the label text.
        /// </summary>
        public DiagramWatermark()
        {
            AllowHtmlString = true;
        }

        /// <summary>
        /// Adds itself to the diagram's drawing control right away. A null diagram is allowed here,
        /// but SetShown then throws.
        /// </summary>
        public DiagramWatermark(Diagram diagram)
          : this()
        {
            _diagram = diagram;
            if (diagram != null)
            {
                diagram.ViewService.DrawService.DiagramControl.Controls.Add(this);
            }
        }

        public bool IsShown()
        {
            return _shown;
        }

        /// <summary>
        /// Repeating the current value does nothing. Otherwise it removes any existing
        /// subscriptions, then adds new ones if showing, so handlers are never attached twice.
        /// </summary>
        public void SetShown(bool value)
        {
            if (value == _shown)
            {
                return;
            }
            // This check comes after the equality test, so SetShown(false) on a watermark that was
            // never shown returns quietly even without a diagram.
            if (_diagram == null)
            {
                throw new InvalidOperationException(Devart.Diagram.Localization.ExDiagramWatermarkShowOnEmptyDiagram);
            }
            if (_shown)
            {
                UpdateModelSubscription(flag: false);
                _diagram.ModelService.BindModel -= new EventHandler(OnBindModel);
                _diagram.ModelService.UnbindModel -= new EventHandler(OnUnbindModel);
            }
            if (value)
            {
                UpdateModelSubscription(flag: true);
                _diagram.ModelService.BindModel += new EventHandler(OnBindModel);
                _diagram.ModelService.UnbindModel += new EventHandler(OnUnbindModel);
            }
            // Visibility is not changed here; it changes only when a bind or a child add or remove
            // event arrives.
            _shown = value;
        }

        /// <summary>
        /// Moves the ControlAdded and SizeChanged handlers from the old parent to the new one, so
        /// only the current parent drives layering and centering.
        /// </summary>
        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);
            if (_parentControl != base.Parent)
            {
                if (_parentControl != null)
                {
                    _parentControl.ControlAdded -= new ControlEventHandler(OnParentControlAdded);
                    _parentControl.SizeChanged -= new EventHandler(OnParentSizeChanged);
                }
                _parentControl = base.Parent;
                if (_parentControl != null)
                {
                    _parentControl.ControlAdded += new ControlEventHandler(OnParentControlAdded);
                    _parentControl.SizeChanged += new EventHandler(OnParentSizeChanged);
                }
            }
        }

        /// <summary>
        /// Clears the Selectable style on every message, so tabbing skips the label even if the
        /// style was turned back on.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            if (base.GetStyle(ControlStyles.Selectable))
            {
                SetStyle(ControlStyles.Selectable, value: false);
            }
            // Message 7 is the Win32 WM_SETFOCUS notification. It is swallowed and focus is handed
            // to the parent, so the label itself never keeps focus.
            if (m.Msg == 7)
            {
                if (base.Parent != null)
                {
                    base.Parent.Focus();
                }
            }
            else
            {
                base.WndProc(ref m);
            }
        }

        /// <summary>
        /// A click selects the parent after normal mouse handling runs, keeping keyboard input on
        /// the diagram.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            base.Parent?.Select();
        }

        /// <summary>
        /// Attaches or detaches the child-change handlers on the current root model. The
        /// _modelSubscribed flag makes repeated calls with the same value do nothing.
        /// </summary>
        private void UpdateModelSubscription(bool flag)
        {
            if (_modelSubscribed == flag)
            {
                return;
            }
            IRootModel rootModel = _diagram.ModelService.RootModel;
            // With no root model nothing changes, and the flag keeps its old value, so a later
            // call can still subscribe once a model is bound.
            if (rootModel != null)
            {
                if (flag)
                {
                    rootModel.ChildAdded += new ModelChildChangedEventHandler(OnModelChildChanged);
                    rootModel.ChildRemoved += new ModelChildChangedEventHandler(OnModelChildChanged);
                }
                else
                {
                    rootModel.ChildAdded -= new ModelChildChangedEventHandler(OnModelChildChanged);
                    rootModel.ChildRemoved -= new ModelChildChangedEventHandler(OnModelChildChanged);
                }
                _modelSubscribed = flag;
            }
        }

        private void OnUnbindModel(object sender, EventArgs e)
        {
            UpdateModelSubscription(flag: false);
        }

        /// <summary>
        /// Subscribes to the newly bound root and shows the watermark only if that root exists and
        /// is empty.
        /// </summary>
        private void OnBindModel(object sender, EventArgs e)
        {
            UpdateModelSubscription(flag: true);
            IModel rootModel = _diagram.ModelService.RootModel;
            base.Visible = rootModel != null && rootModel.Children.Count == 0;
        }

        /// <summary>
        /// Visibility follows the child count after every add or remove. Checking Focused first
        /// lets focus move to the diagram control when the watermark hides while it has focus.
        /// </summary>
        private void OnModelChildChanged(object o, ModelChildChangedEventArgs e)
        {
            bool focused = base.Focused;
            base.Visible = _diagram.ModelService.RootModel.Children.Count == 0;
            if (!base.Visible && focused)
            {
                _diagram.ViewService.DrawService.DiagramControl.Focus();
            }
        }

        /// <summary>
        /// Sending itself back on each added sibling keeps newly added controls drawn above the
        /// watermark.
        /// </summary>
        private void OnParentControlAdded(object sender, ControlEventArgs e)
        {
            base.SendToBack();
        }

        /// <summary>
        /// Centers the label in its parent. Example: a 400x300 parent with a 200x20 label gives
        /// location (100, 140).
        /// </summary>
        private void OnParentSizeChanged(object sender, EventArgs e)
        {
            base.Location = new Point((base.Parent.Width - base.Width) / 2, (base.Parent.Height - base.Height) / 2);
        }
    }

    /// <summary>
    /// Adapts a multi-line editor to the diagram's ITextBox. Each member forwards to the wrapped
    /// control, which this object owns and disposes.
    /// </summary>
    internal class MemoTextBox : ITextBox, IDisposable
    {
        private readonly MemoEdit _memoEdit;

        public MemoTextBox()
        {
            // AutoSize is off so the editor keeps the Bounds the diagram assigns instead of
            // resizing to its content.
            _memoEdit = new MemoEdit
            {
                AutoSize = false
            };
        }

        public void Dispose()
        {
            _memoEdit.Dispose();
        }

        public bool Visible
        {
            get => _memoEdit.Visible;
            set => _memoEdit.Visible = value;
        }

        public bool AcceptsReturn
        {
            get => _memoEdit.Properties.AcceptsReturn;
            set => _memoEdit.Properties.AcceptsReturn = value;
        }

        /// <summary>
        /// Multiline is stored as word wrap. Turning it on also shows a vertical scroll bar, and
        /// turning it off hides all scroll bars.
        /// </summary>
        public bool Multiline
        {
            get => _memoEdit.Properties.WordWrap;
            set
            {
                _memoEdit.Properties.WordWrap = value;
                _memoEdit.Properties.ScrollBars = (value ? ScrollBars.Vertical : ScrollBars.None);
            }
        }

        public string Text
        {
            get => _memoEdit.Text;
            set => _memoEdit.Text = value;
        }

        public Rectangle Bounds
        {
            get => _memoEdit.Bounds;
            set => _memoEdit.Bounds = value;
        }

        /// <summary>
        /// The editor's Near and Default alignments both read back as Left; only Center and Far map
        /// to other values.
        /// </summary>
        public HorizontalAlignment TextAlign
        {
            get
            {
                return _memoEdit.Properties.Appearance.TextOptions.HAlignment switch
                {
                    HorzAlignment.Center => HorizontalAlignment.Center,
                    HorzAlignment.Far => HorizontalAlignment.Right,
                    _ => HorizontalAlignment.Left,
                };
            }
            set
            {
                // Values outside Left, Center and Right leave the alignment unchanged.
                switch (value)
                {
                    case HorizontalAlignment.Center:
                        _memoEdit.Properties.Appearance.TextOptions.HAlignment = HorzAlignment.Center;
                        break;
                    case HorizontalAlignment.Right:
                        _memoEdit.Properties.Appearance.TextOptions.HAlignment = HorzAlignment.Far;
                        break;
                    case HorizontalAlignment.Left:
                        _memoEdit.Properties.Appearance.TextOptions.HAlignment = HorzAlignment.Near;
                        break;
                }
            }
        }

        public Font Font
        {
            get => _memoEdit.Font;
            set => _memoEdit.Font = value;
        }

        public int SelectionStart
        {
            get => _memoEdit.SelectionStart;
            set => _memoEdit.SelectionStart = value;
        }

        public void SelectAll()
        {
            _memoEdit.SelectAll();
        }

        /// <summary>
        /// Handlers are attached directly to the wrapped editor, so the sender they receive is the
        /// editor, not this wrapper.
        /// </summary>
        public event EventHandler LostFocus
        {
            add => _memoEdit.LostFocus += value;
            remove => _memoEdit.LostFocus -= value;
        }

        public event KeyEventHandler KeyDown
        {
            add => _memoEdit.KeyDown += value;
            remove => _memoEdit.KeyDown -= value;
        }

        public event EventHandler TextChanged
        {
            add => _memoEdit.TextChanged += value;
            remove => _memoEdit.TextChanged -= value;
        }

        #region ITextBox Members

        public Control EditorControl => _memoEdit;

        #endregion
    }

    /// <summary>
    /// Controller that creates the skinned cross shape, expanded and 11 pixels square.
    /// </summary>
    internal class SkinnedCollapseCrossController : CollapseCrossController
    {
        public SkinnedCollapseCrossController(ControllerService service, Controller parentController) : base(service, parentController)
        {
        }

        protected override IShape CreateShape()
        {
            // IsCollapsed is set before Size, so the shape is expanded from the start.
            SkinnedCollapseCrossShape obj = new SkinnedCollapseCrossShape(base.ControllerService.ViewService, this)
            {
                IsCollapsed = false
            };
            ((Shape)obj).Size = new SizeD(11.0, 11.0, MeasurementUnits.PixelUnit);
            return obj;
        }
    }

    /// <summary>
    /// Controller that creates the skinned chevron button, expanded and 16 pixels square.
    /// </summary>
    internal class SkinnedCollapseButtonController : CollapseButtonController
    {
        public SkinnedCollapseButtonController(ControllerService service, Controller parentController) : base(service, parentController)
        {
        }

        protected override IShape CreateShape()
        {
            SkinnedCollapseButtonShape obj = new SkinnedCollapseButtonShape(base.ControllerService.ViewService, this)
            {
                IsCollapsed = false
            };
            ((Shape)obj).Size = new SizeD(16.0, 16.0, MeasurementUnits.PixelUnit);
            return obj;
        }
    }
}
