/*
 * Draws the grid skin's plus/minus expander, centered in the cell at the element's minimum size.
 * The expand and collapse behaviour is inherited from ExpandableCellBase. MeasureWidth and Paint
 * both query the same skin element, so the measured width matches the drawn button.
 */
using System.Windows.Forms;
using System.Drawing;
using DevExpress.Skins;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using PaintEvents;
using TreeRendering;
using TreeTable.ExpandableCells;

namespace TreeTable.PlusMinusCells
{
	/// <summary>Represents expander painting info.</summary>
	internal class PlusMinusCell : ExpandableCellBase
	{
		public override int MeasureWidth(Graphics g, RenderContext args)
		{
			SkinElementInfo info = new SkinElementInfo(GridSkins.GetSkin(UserLookAndFeel.Default)[GridSkins.SkinPlusMinus]);
			var size = ObjectPainter.CalcObjectMinBounds(g, SkinElementPainter.Default, info);
			return size.Width;
		}

		/// <summary>
		/// Image index 1 shows the expanded look and 0 the collapsed look. A GraphicsCache is
		/// created for each call and disposed after drawing.
		/// </summary>
		private void DrawButton(Graphics g, Rectangle rectangle, bool isExpanded)
		{
			SkinElementInfo info = new SkinElementInfo(GridSkins.GetSkin(UserLookAndFeel.Default)[GridSkins.SkinPlusMinus]);
			Rectangle rect = new Rectangle(rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);
			info.BackAppearance = AppearanceObject.ControlAppearance;
			info.Bounds = rect;
			info.Cache = new GraphicsCache(g);
			info.ImageIndex = isExpanded ? 1 : 0;

			ObjectPainter.DrawObject(info.Cache, SkinElementPainter.Default, info);
			info.Cache.Dispose();
		}

		public override void Paint(PaintArgs helper)
		{
			var info = new SkinElementInfo(GridSkins.GetSkin(UserLookAndFeel.Default)[GridSkins.SkinPlusMinus]);
			var size = ObjectPainter.CalcObjectMinBounds(helper.Canvas, SkinElementPainter.Default, info);
			var pt = CenterPoint(helper.Bounds, size.Width, size.Height);
			// The button is drawn at its minimum skin size, not stretched to the cell bounds.
			DrawButton(helper.Canvas, new Rectangle(pt.X, pt.Y, size.Width, size.Height), helper.Row.IsExpanded);
		}
	}
}
