/*
 * Sets the theme's colors from the visual style service. BackColor is the normal skin background.
 * yBcV gets that color with luminosity scaled by 1.1 when dark or 1.05 otherwise, so 0.60 becomes
 * 0.66 or 0.63. TBcT gets Dimension(4.0).
 */
using Devart.Diagram;
using Devart.Shell;

namespace Ghlo
{
	internal class RoundedPanelTheme : uBPx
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
