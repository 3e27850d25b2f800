/*
 * Three shape themes take their colours from the current visual style. The background comes from
 * GradientTwo, a copy that is 10% lighter on dark skins or 5% lighter otherwise goes to RyO, the
 * text colour becomes the foreground, and the frame and highlight colours follow. All three set
 * identical values except for the Dimension given to Rym, which is 4 for the first two themes and
 * 0 for the flat one.
 */
using Devart.SytaTor.Diagram.Theme;
using Devart.Diagram;
using Devart.Shell;

namespace QueryBuilderSupport
{
    internal class QueryBuilderShapeTheme : MyY
    {
        public override void UpdateVisualStyle(IVisualStyleService vss)
        {
            var c = new HslColor(vss.GetColor(SkinColors.GradientTwo));
            c.Luminosity *= 1f;

            BackColor = c.ToColor();
            // Example: luminosity 0.5 becomes 0.55 on a dark skin or 0.525 on a light one;
            // BackColor was already set, so only RyO gets the lighter colour.
            c.Luminosity *= vss.IsDark ? 1.1f : 1.05f;

            RyO(c.ToColor());
            Xyl(ForeColor = vss.GetColor(SkinColors.Text));

            Ayg(vss.GetColor(SkinColors.FrameDark));
            Ly1(vss.GetColor(SkinColors.Frame));
            qyy(vss.GetColor(SkinColors.Highlight));

            kyP(BackColor);
            IyC(2);

            Rym(new Dimension(4));
        }
    }
    internal class QueryBuilderContainerShapeTheme : MyY
    {
        public override void UpdateVisualStyle(IVisualStyleService vss)
        {
            var c = new HslColor(vss.GetColor(SkinColors.GradientTwo));
            c.Luminosity *= 1f;

            BackColor = c.ToColor();
            c.Luminosity *= vss.IsDark ? 1.1f : 1.05f;

            RyO(c.ToColor());
            Xyl(ForeColor = vss.GetColor(SkinColors.Text));

            Ayg(vss.GetColor(SkinColors.FrameDark));
            Ly1(vss.GetColor(SkinColors.Frame));
            qyy(vss.GetColor(SkinColors.Highlight));

            kyP(BackColor);
            IyC(2);

            Rym(new Dimension(4));
        }
    }
    internal class QueryBuilderFlatShapeTheme : MyY
    {
        public override void UpdateVisualStyle(IVisualStyleService vss)
        {
            var c = new HslColor(vss.GetColor(SkinColors.GradientTwo));
            c.Luminosity *= 1f;

            BackColor = c.ToColor();
            c.Luminosity *= vss.IsDark ? 1.1f : 1.05f;

            RyO(c.ToColor());
            Xyl(ForeColor = vss.GetColor(SkinColors.Text));

            Ayg(vss.GetColor(SkinColors.FrameDark));
            Ly1(vss.GetColor(SkinColors.Frame));
            qyy(vss.GetColor(SkinColors.Highlight));

            kyP(BackColor);
            IyC(2);

            Rym(new Dimension(0));
        }
    }
}
