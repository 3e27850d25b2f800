/*
 * Sets the theme's colors from the visual style service. BackColor is the skin's normal
 * background. yBcV gets that color with luminosity raised 10% on dark skins or 5% on light ones,
 * so 0.40 becomes 0.44 or 0.42. TBcT gets Dimension(4.0).
 */
using Devart.Diagram;
using Devart.Shell;

namespace Ghlo
{
	internal class RoundedGroupTheme : uBPx
	{
		public override void UpdateVisualStyle(IVisualStyleService visualStyleService)
		{
			HslColor hslColor = new HslColor(visualStyleService.GetColor(SkinColors.NormalBackground));
			hslColor.Luminosity *= 1f;
			BackColor = hslColor.ToColor();
			hslColor.Luminosity *= (visualStyleService.IsDark ? 1.1f : 1.05f);
			yBcV(hslColor.ToColor());
			bBcR(ForeColor = visualStyleService.GetColor(SkinColors.GroupPanelText));
			MBcu(visualStyleService.GetColor(SkinColors.Selection1));
			SBcU(visualStyleService.GetColor(SkinColors.Selection2));
			tBc7(visualStyleService.GetColor(SkinColors.NodeText));
			WBcJ(BackColor);
			mBcs(2f);
			TBcT(new Dimension(4.0));
		}
	}
}
