/*
 * Draws the tab control's pane through a CustomSkinElementPainter built for the same paint style,
 * so pane borders follow that style's padding rules. The pane color comes from the selected page
 * when there is one, and is Color.Empty otherwise.
 */
using DevExpress.Skins;
using DevExpress.Utils.Drawing;
using DevExpress.XtraTab;
using DevExpress.XtraTab.Drawing;
using DevExpress.XtraTab.ViewInfo;
using System.Drawing;

namespace Devart.Shell.Controls
{
	internal class CustomSkinTabPainter : SkinTabPainter
	{
		CustomSkinElementPainter SkinPainter;

		private string customPaintStyleName;

		public CustomSkinTabPainter(string customPaintStyleName, IXtraTab tabControl)
			:
			base(tabControl)
		{
			this.customPaintStyleName = customPaintStyleName;
			this.SkinPainter = new CustomSkinElementPainter(customPaintStyleName);
		}

		protected override void DrawTabSkinPane(TabDrawArgs e, SkinTabControlViewInfo vi, Rectangle bounds)
		{
			Color color = vi.SelectedTabPageViewInfo != null ? SkinPageClientObjectInfo.CalcColor(vi.SelectedTabPageViewInfo) : Color.Empty;
			SkinPageClientObjectInfo info = new SkinPageClientObjectInfo(vi.SkinPane, bounds, color);
			
			// When the control is inactive and the pane skin image has more than one frame, frame
			// 1 is used to draw the inactive look.
			if (vi.AllowInactiveState && !((BaseTabControlViewInfo)vi).IsActive && info.Element.Image.ImageCount > 1)
			{
				info.ImageIndex = 1;
			}

			// The custom painter replaces the default element painter here, and that is where the
			// borders are trimmed.
			ObjectPainter.DrawObject(e.Cache, this.SkinPainter, info);
		}
	}
}
