/*
 * Supplies the colors, fonts and sizes the query builder diagram draws with: one theme object per
 * table source type, plus one for links. DiagramThemeElement holds the shared properties behind
 * protected setters. Each subclass fills them from an IVisualStyleService in UpdateVisualStyle.
 * DiagramThemeApplier registers the themes under string keys and refreshes them once at
 * construction.
 */
using Devart.Diagram;
using Devart.SytaTor;
using Devart.SytaTor.Diagram.Theme;
using Devart.Shell;
using Devart.Shell.Utils;
using System.Drawing;
using System.Windows.Forms;

namespace Devart.SytaTor.QueryBuilder
{
    internal abstract class DiagramThemeElement : IThemeElement
    {
        /// <summary>
        /// Every element gets these static fonts through the constructor, and Dispose does nothing,
        /// so they outlive any element. Font is bold while TitleFont is regular.
        /// </summary>
        private static readonly Font DefaultFont = new Font(VisualStyleConstants.FontUI.FontFamily, 10, 
            FontStyle.Bold);		
        private static readonly Font DefaultTitleFont = new Font(VisualStyleConstants.FontUI.FontFamily, 10,
                FontStyle.Regular);
            
        protected DiagramThemeElement()
        {
            Font = DefaultFont;
            TitleFont = DefaultTitleFont;
        }

        public abstract void UpdateVisualStyle(IVisualStyleService visualStyleService);

        public void Dispose() { }

        public Color BackColor { get; protected set; }

        public Color ForeColor { get; protected set; }

        public Font Font { get; protected set; }

        public Font ThemeFont { get; protected set; }
            
        public Font TitleFont { get; protected set; }

        /// <summary>
        /// Only elements that assign ThemeFont report true; LinkTheme and VSTheme never set it, so
        /// they report false.
        /// </summary>
        public bool IsPredefinedThemeType => ThemeFont != null;

        public Color TableBackColor { get; protected set; }

        public Color TableForeColor { get; protected set; }

        public Color TableBorderColor { get; protected set; }

        public Dimension PortSize { get; protected set; }

        public Color PortFillBrushColor { get; protected set; }

        public Color FlowSelectBrushColor { get; protected set; }

        public Color FlowUnSelectBrushColor { get; protected set; }

        public float TableBorderWidth { get; protected set; }
    }

    internal class LinkTheme : DiagramThemeElement
    {
        public Color LineColor { get; private set; }

        public Color ArrowColor { get; private set; }

        public Color SelectedLineColor { get; private set; }

        public override void UpdateVisualStyle(IVisualStyleService visualStyleService)
        {
            // Lines and arrowheads share one color, and only a selected line gets a different one.
            this.LineColor = this.ArrowColor = visualStyleService.GetColor(SkinColors.LinkForeground);
            this.SelectedLineColor           = visualStyleService.GetColor(SkinColors.LinkSelectedForeground);
        }
    }

    internal class VSTheme : DiagramThemeElement
    {
        public override void UpdateVisualStyle(IVisualStyleService visualStyleService)
        {
            // The back colors come from the accent background in HSL form, so changing the
            // luminosity keeps the same hue and saturation.
            var hsl = new HslColor(visualStyleService.GetColor(SkinColors.AccentBackground));

            hsl.Luminosity *= 1.0f;
            this.BackColor = hsl.ToColor();

            // Table bodies are made brighter than the diagram background, by 10% in dark styles
            // and 5% otherwise; for example, a luminosity of 0.50 becomes 0.55 or 0.525.
            hsl.Luminosity = hsl.Luminosity * (visualStyleService.IsDark ? 1.10f : 1.05f);
            this.TableBackColor = hsl.ToColor();

            this.TableForeColor = this.ForeColor = visualStyleService.GetColor(SkinColors.MainContentForeground);
                
            this.FlowUnSelectBrushColor = visualStyleService.GetColor(SkinColors.AccentForeground);
            this.FlowSelectBrushColor   = visualStyleService.GetColor(SkinColors.FlowChartFlowLine);
            this.TableBorderColor       = visualStyleService.GetColor(SkinColors.AccentBorder);
            // Ports are filled with the diagram background color computed above.
            this.PortFillBrushColor     = this.BackColor;
            this.TableBorderWidth       = 2f;
            this.PortSize               = new Dimension(4);
        }
    }

    internal sealed class DiagramThemeApplier : ThemeApplier
    {
        public static readonly string LinkTypeName = "Link";

        public DiagramThemeApplier(IVisualStyleService visualStyleService) : base(visualStyleService)
        {
            // Keys are the enum member names, so lookups must use the same ToString text;
            // collections reuse VSTheme.
            AddTheme(TableSourceType.Table.ToString(), new TableTheme());
            AddTheme(TableSourceType.View.ToString(),  new ViewTheme());
            AddTheme(TableSourceType.Querybased.ToString(), new QueryBasedTheme());
            AddTheme(TableSourceType.Collection.ToString(), new VSTheme());
            AddTheme(LinkTypeName, new LinkTheme());

            // Called after all AddTheme calls, so the refresh sees the full set of themes.
            this.Update(visualStyleService);
        }
    }
}
