/*
 * Tooltip controller that plugs in the diagram container and its view info, so the tooltips it
 * shows get diagram sizing and cursor-avoiding placement.
 */
using DevExpress.Utils;

namespace Devart.SytaTor.SqlServer.Profiler
{
	internal class ToolTipControllerDiagram : ToolTipController
	{
		protected override SuperToolTip CreateSuperToolTip()
		{
			return new SuperToolTipDiagram();
		}

		protected override DevExpress.Utils.ToolTip.ViewInfo.ToolTipViewInfoBase CreateViewInfo()
		{
			return new ToolTipViewInfoDiagram(base.SuperTooltip);
		}
	}
}
