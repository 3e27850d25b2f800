/*
 * Builds a diagram element's colors from the current skin. The editor color becomes BackColor, and
 * a slightly brighter copy goes to tkDP. The disabled-text, node, hover and selection skin colors
 * go to the other setters. Finally okDf gets BackColor, eks0 gets 2f and AkD1 gets a Dimension of
 * 4.0.
 */
using Devart.Diagram;
using Devart.SytaTor.Diagram.Theme;
using Devart.Shell;

namespace AkRO
{
    internal class DiagramElementStyle : wkDu
    {
        public override void UpdateVisualStyle(IVisualStyleService styleService)
        {
            HslColor hslColor1 = new HslColor(styleService.GetColor(SkinColors.Editor));
            hslColor1.Luminosity *= 1f;
            this.BackColor = hslColor1.ToColor();
            HslColor hslColor2 = hslColor1;
            // Brightens by 10% on dark skins and 5% on light ones, so a luminosity of 40 becomes
            // 44 or 42.
            hslColor2.Luminosity = hslColor2.Luminosity * (styleService.IsDark ? 1.1f : 1.05f);
            this.tkDP(hslColor2.ToColor());
            this.skDx(this.ForeColor = styleService.GetColor(SkinColors.TextDisabled));
            this.JkDz(styleService.GetColor(SkinColors.UINode));
            this.Qks4(styleService.GetColor(SkinColors.UINodeHover));
            this.ekDK(styleService.GetColor(SkinColors.UISelection));
            this.okDf(this.BackColor);
            this.eks0(2f);
            this.AkD1(new Dimension(4.0));
        }
    }
}
