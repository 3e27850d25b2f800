/*
 * Draws the expander with the grid skin's plus/minus element from the default look-and-feel. It
 * sizes the button from that element's minimum bounds and centers it in the cell. The skin element
 * is looked up again on every measure and draw, so a change to the default look-and-feel shows on
 * the next paint.
 */
using System.Windows.Forms;
using System.Drawing;
using DevExpress.Skins;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;

namespace Devart.SytaTor.ZalbeLia {
    internal class OrdinaryExpanderControl : TreeExpanderControl {
        public override int MeasureWidth(Graphics g, TreeCellArgs cellArgs) {
            SkinElementInfo ei = new SkinElementInfo(
				GridSkins.GetSkin(DevExpress.LookAndFeel.UserLookAndFeel.Default)[GridSkins.SkinPlusMinus]);
			// Width comes from the skin element's minimum bounds, so it follows the active skin
			// rather than a fixed pixel size.
			Rectangle bounds = DevExpress.Utils.Drawing.ObjectPainter.CalcObjectMinBounds(g, SkinElementPainter.Default, ei);

			return bounds.Width;
        }
        
        private void DrawExpander(Graphics g, Rectangle bounds, bool isExpanded) {
			SkinElementInfo ei = new SkinElementInfo(
				GridSkins.GetSkin(DevExpress.LookAndFeel.UserLookAndFeel.Default)[GridSkins.SkinPlusMinus]);
			Rectangle rect = new Rectangle {
				X = bounds.X,
				Y = bounds.Y,
				Width = bounds.Width,
				Height = bounds.Height};
			ei.BackAppearance = AppearanceObject.ControlAppearance;
			ei.Bounds = rect;
			// The cache wraps the caller's Graphics only for this draw and is disposed right after
			// DrawObject.
			using (GraphicsCache cache = new GraphicsCache(g)) {
				ei.Cache = cache;
				// Picks the skin image frame: 1 when expanded, 0 when collapsed.
				ei.ImageIndex = isExpanded ? 1 : 0;
				ObjectPainter.DrawObject(ei.Cache, SkinElementPainter.Default, ei);
			}
        }
		public override void Draw(DrawCellArgs args) {
			SkinElementInfo ei = new SkinElementInfo(
				GridSkins.GetSkin(DevExpress.LookAndFeel.UserLookAndFeel.Default)[GridSkins.SkinPlusMinus]);
			// Measured again with the painting Graphics, the same way as in MeasureWidth, so the
			// drawn size matches the reported width.
			Rectangle size = DevExpress.Utils.Drawing.ObjectPainter.CalcObjectMinBounds(args.Graphics, SkinElementPainter.Default, ei);
			Point drawPoint = this.GetDrawPoint(args.ClipRectangle, size.Width, size.Height);
			this.DrawExpander(args.Graphics, new Rectangle(drawPoint.X, drawPoint.Y, size.Width, size.Height), args.Row.IsExpanded);
        }
    }
}
