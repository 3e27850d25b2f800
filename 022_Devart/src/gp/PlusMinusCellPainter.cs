/*
 * Draws the grid skin's plus/minus element centred in a cell, choosing its image by the row's
 * Sv5() result; the width is the element's minimum width under the default skin. Paint measures
 * the element, centres it, then hands the final rectangle to DrawPlusMinus, which builds a fresh
 * skin element to draw.
 */
#region Using directives

using System.Drawing;
using DevExpress.LookAndFeel;
using DevExpress.Skins;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;

#endregion
namespace gp
{
	/// <summary>
	/// Used for drawing columns with a group centenar in a cell.
	/// </summary>
	internal class PlusMinusCellPainter : pao
	{
		#region Public methods
		public override int GetWidth(Graphics graphics, CellArgs args)
		{
			SkinElementInfo skinElementInfo = new SkinElementInfo(GridSkins.GetSkin(UserLookAndFeel.Default)[GridSkins.SkinPlusMinus]);
			return ObjectPainter.CalcObjectMinBounds(graphics, SkinElementPainter.Default, skinElementInfo).Width;
		}

		public override void Paint(CellPaintArgs args)
		{
			SkinElementInfo skinElementInfo = new SkinElementInfo(GridSkins.GetSkin(UserLookAndFeel.Default)[GridSkins.SkinPlusMinus]);
			Rectangle rectangle = ObjectPainter.CalcObjectMinBounds(args.GetGraphics(), SkinElementPainter.Default, skinElementInfo);
			Point point = GetCenteredLocation(args.GetBounds(), rectangle.Width, rectangle.Height);
			// Sv5() becomes the collapsed flag: true selects image index 1, false selects index 0.
			this.DrawPlusMinus(args.GetGraphics(), new Rectangle(point.X, point.Y, rectangle.Width, rectangle.Height), args.GetRow().Sv5());
		}
		#endregion

		#region Private methods
		/// <summary>
		/// Draws a group centenar in a cell.
		/// </summary>
		private void DrawPlusMinus(Graphics graphics, Rectangle bounds, bool collapsed)
		{
			SkinElementInfo skinElementInfo = new SkinElementInfo(GridSkins.GetSkin(UserLookAndFeel.Default)[GridSkins.SkinPlusMinus]);
			// Rectangle is a struct, so this builds an independent copy of bounds.
			Rectangle bounds2 = new Rectangle()
			{
				X = bounds.X,
				Y = bounds.Y,
				Width = bounds.Width,
				Height = bounds.Height
			};
			skinElementInfo.BackAppearance = AppearanceObject.ControlAppearance;
			skinElementInfo.Bounds = bounds2;
			// The GraphicsCache wraps the passed Graphics only for this draw and is disposed once
			// DrawObject returns.
			skinElementInfo.Cache = new GraphicsCache(graphics);
			skinElementInfo.ImageIndex = (collapsed ? 1 : 0);
			ObjectPainter.DrawObject(skinElementInfo.Cache, SkinElementPainter.Default, skinElementInfo);
			skinElementInfo.Cache.Dispose();
		}
		#endregion
	}
}
