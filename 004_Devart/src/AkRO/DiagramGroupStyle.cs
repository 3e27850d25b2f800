/*
 * Applies the same skin-derived setup as DiagramElementStyle, value for value, to group shapes.
 * BackColor comes from the editor color and tkDP gets a brighter variant. The text, node, hover
 * and selection colors go to their setters, with 2f for eks0 and a Dimension of 4.0 for AkD1.
 */
using Devart.Diagram;
using Devart.SytaTor.Diagram.Theme;
using Devart.Shell;

namespace AkRO
{
    internal class DiagramGroupStyle : wkDu
    {
        public override void UpdateVisualStyle(IVisualStyleService styleService)
        {
            HslColor hslColor1 = new HslColor(styleService.GetColor(SkinColors.Editor));
            hslColor1.Luminosity *= 1f;
            BackColor = hslColor1.ToColor();
            HslColor hslColor2 = hslColor1;
            hslColor2.Luminosity = hslColor2.Luminosity * (styleService.IsDark ? 1.1f : 1.05f);
            tkDP(hslColor2.ToColor());
            // One chained assignment gives ForeColor and skDx the same disabled-text color.
            skDx(ForeColor = styleService.GetColor(SkinColors.TextDisabled));
            JkDz(styleService.GetColor(SkinColors.UINode));
            Qks4(styleService.GetColor(SkinColors.UINodeHover));
            ekDK(styleService.GetColor(SkinColors.UISelection));
            okDf(BackColor);
            eks0(2f);
            AkD1(new Dimension(4.0));
        }
    }
}
