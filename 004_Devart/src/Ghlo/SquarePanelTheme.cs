/*
 * Sets the theme's colors from the visual style service. BackColor is the normal skin background.
 * yBcV gets it with luminosity scaled by 1.1 on dark skins or 1.05 on light ones, so 0.20 becomes
 * 0.22 or 0.21. TBcT gets a zero Dimension.
 */
using Devart.Diagram;
using Devart.Shell;

namespace Ghlo
{
	internal class SquarePanelTheme : uBPx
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
			TBcT(new Dimension(0.0));
		}
	}
}
