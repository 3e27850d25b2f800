/*
 * Registers a tab view under a custom paint style name. It passes that name to both the painter
 * and the view info it creates, so drawing and client-bounds calculation agree on the style.
 */
using DevExpress.XtraTab;
using DevExpress.XtraTab.Drawing;
using DevExpress.XtraTab.Registrator;
using DevExpress.XtraTab.ViewInfo;

namespace Devart.Shell.Controls
{
	internal class CustomSkinTabViewInfoRegistrator : SkinViewInfoRegistrator
	{
		string customPaintStyleName;

		public CustomSkinTabViewInfoRegistrator(string customPaintStyleName)
			: base()
		{
			this.customPaintStyleName = customPaintStyleName;
		}
		public override string ViewName
		{
			// The style name doubles as the view name, so each style needs its own registrator
			// instance.
			get { return this.customPaintStyleName; }
		}

		public override BaseTabPainter CreatePainter(IXtraTab tabControl)
		{
			return new CustomSkinTabPainter(this.customPaintStyleName, tabControl);
		}

		public override BaseTabControlViewInfo CreateViewInfo(IXtraTab tabControl)
		{
			return new CustomSkinTabControlViewInfo(this.customPaintStyleName, tabControl);
		}
	}
}
