using System.Drawing;
using Devart.Diagram.Overview;
using Devart.Shell;

namespace QueryBuilderSupport;

internal class SkinnedOverviewAddIn : AutoHideableOverviewAddIn, ISkinable
{
	/// <summary>
	/// Reapplies the skin colors to the overview and must be called again after each skin change.
	/// </summary>
	public void UpdateVisualStyle(IVisualStyleService c)
	{
		base.OverviewDiagram.ViewService.Palette.OverviewResponsePen.Color = c.GetColor(SkinColors.ControlsBorderColor);
		// Alpha 51 of 255 gives the viewport highlight about 20% opacity over the overview.
		base.OverviewDiagram.ViewService.Palette.OverviewResponseColor = Color.FromArgb(51, c.GetColor(SkinColors.ControlsSelectedTextBackgroundColor));
		base.BorderColor = c.GetColor(SkinColors.ControlsBorderColor);
		base.OverviewIcon = ServiceManager.Images.GetImage(3600);
	}
}
