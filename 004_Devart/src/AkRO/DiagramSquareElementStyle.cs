/*
 * Sets up square elements from the skin just as the other two diagram styles do, with one
 * difference: AkD1 gets a Dimension of 0.0 instead of 4.0. The back color, brighter tkDP variant,
 * text, node, hover and selection colors are all computed the same way.
 */
using Devart.Diagram;
using Devart.SytaTor.Diagram.Theme;
using Devart.Shell;

namespace AkRO
{
    internal class DiagramSquareElementStyle : wkDu
    {
        public override void UpdateVisualStyle(IVisualStyleService styleService)
        {
            HslColor hslColor1 = new HslColor(styleService.GetColor(SkinColors.Editor));
            hslColor1.Luminosity *= 1f;
            BackColor = hslColor1.ToColor();
            HslColor hslColor2 = hslColor1;
            hslColor2.Luminosity = hslColor2.Luminosity * (styleService.IsDark ? 1.1f : 1.05f);
            tkDP(hslColor2.ToColor());
            skDx(ForeColor = styleService.GetColor(SkinColors.TextDisabled));
            JkDz(styleService.GetColor(SkinColors.UINode));
            Qks4(styleService.GetColor(SkinColors.UINodeHover));
            ekDK(styleService.GetColor(SkinColors.UISelection));
            okDf(BackColor);
            eks0(2f);
            AkD1(new Dimension(0.0));
        }
    }
}
