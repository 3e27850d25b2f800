/*
 * Paints skin images with the side and bottom padding removed. The no-borders style drops every
 * padding edge and any other style keeps only the top edge. A fixed strip of the source image is
 * used as the tile.
 */
using DevExpress.Skins;
using System.Drawing;

namespace Devart.Shell.Controls
{
	internal class CustomSkinElementPainter : SkinElementPainter
	{
		private string customPaintStyleName;

		public CustomSkinElementPainter(string customPaintStyleName)
		{
			this.customPaintStyleName = customPaintStyleName;
		}

		protected override void DrawImageStretchTile(SkinElementInfo info,
			SkinPaddingEdges paddingEdgesData, Image image, Rectangle imageBounds,
			Rectangle destBounds, SkinImageStretch stretch)
		{
			//Без краев
			SkinPaddingEdges pad = customPaintStyleName == CustomPaintStyles.NoBordersTabPaintStyle ?
				new SkinPaddingEdges(0) :
				new SkinPaddingEdges(0, paddingEdgesData.Top, 0, 0);

			// The tile is a 20 by 10 pixel strip starting 10 pixels into the source image, so
			// imageBounds at X=0 gives the rectangle (10, 0, 20, 10).
			Rectangle tileRect = new Rectangle(imageBounds.X + 10, imageBounds.Y, 20, 10);
			base.DrawImageStretchTile(info, pad, image, tileRect, destBounds, stretch);
		}
	}
}
