/*
 * Computes the client area of a tab page for the custom paint styles. The page bounds are first
 * reduced by the client margins of an empty skin element. For the top-border style, the top edge
 * then moves down to where the skin pane's client area begins. A graphics object is borrowed for
 * these measurements and released afterwards.
 */
using DevExpress.Skins;
using DevExpress.Utils.Drawing;
using DevExpress.XtraTab;
using DevExpress.XtraTab.ViewInfo;
using System.Drawing;

namespace Devart.Shell.Controls
{
	internal class CustomSkinTabControlViewInfo : SkinTabControlViewInfo
	{
		private string customPaintStyleName;

		public CustomSkinTabControlViewInfo(string customPaintStyleName, IXtraTab tabControl)
			: base(tabControl)
		{
			this.customPaintStyleName = customPaintStyleName;
		}

		protected override Rectangle CalcPageClientBounds()
		{
			// The finally block releases the borrowed graphics even if a measurement throws.
			this.GraphicsInfo.AddGraphics(null);
			
			Rectangle pcb = this.PageBounds;
			
			try
			{
				#region == Document beyond the edge ==
				pcb = ObjectPainter.GetObjectClientRectangle(this.GraphicsInfo.Graphics,
					SkinElementPainter.Default, new SkinElementInfo(null, this.PageBounds));
				#endregion
				
				if (this.customPaintStyleName == CustomPaintStyles.TopBorderTabPaintStyle)
				{
					Rectangle ccr = ObjectPainter.GetObjectClientRectangle(this.GraphicsInfo.Graphics,
						SkinElementPainter.Default, new SkinElementInfo(SkinPane, this.PageBounds));
					// Example: a page client at Y=0 and a pane client at Y=3 give topBorder 3. The
					// rectangle then starts at 3 and loses 3 pixels of height, so its bottom edge
					// stays put.
					int topBorder = ccr.Y - pcb.Y;
					pcb.Y = ccr.Y;
					pcb.Height -= topBorder;
				}
			}
			finally
			{
				this.GraphicsInfo.ReleaseGraphics();
			}
			return pcb;
		}

	}
}
