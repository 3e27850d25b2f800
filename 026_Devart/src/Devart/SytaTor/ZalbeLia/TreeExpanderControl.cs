/*
 * Renders the expand/collapse button of tree rows. The shared base turns Right and Left keys and
 * left clicks into ExpandItem or CollapseItem calls on the owning control, and the row's
 * IsExpanded picks the direction. One subclass paints frames from an 11×11 bitmap strip that is
 * loaded once from an embedded resource. The other asks the current DevExpress grid skin for its
 * plus-minus element and draws it at that element's minimum size, centred in the cell.
 */
namespace Devart.SytaTor.ZalbeLia
{
    using System.Windows.Forms;
    using System.Drawing;
    using System.Reflection;
    using DevExpress.Skins;
    using DevExpress.LookAndFeel;
    using DevExpress.Utils.Drawing;
    using DevExpress.Utils;

    internal abstract class TreeExpanderControl : TreeCellControl
    {
        public override bool KeyDown(Keys keyData, TreeCellArgs cellArgs)
        {
            // Right only expands a collapsed row and Left only collapses an expanded one, and
            // ExpandItem always receives false as its second argument. Any other key, or a key
            // that does not fit the row's state, goes to the base, which reports it unhandled.
            if (keyData == Keys.Right && !cellArgs.Row.IsExpanded)
            {
                cellArgs.Control.ExpandItem(cellArgs.InternalRowIndex, false);
                return true;
            }
            else if (keyData == Keys.Left && cellArgs.Row.IsExpanded)
            {
                cellArgs.Control.CollapseItem(cellArgs.InternalRowIndex);
                return true;
            }
            else
            {
                return base.KeyDown(keyData, cellArgs);
            }
        }

        /// <summary>
        /// A left click toggles the row in either direction and is always consumed, while other
        /// buttons are left unhandled.
        /// </summary>
        public override bool MouseDown(MouseCellArgs mouseArgs)
        {
            if (mouseArgs.Button == MouseButtons.Left)
            {
                if (mouseArgs.Row.IsExpanded)
                {
                    mouseArgs.Control.CollapseItem(mouseArgs.InternalRowIndex);
                }
                else
                {
                    mouseArgs.Control.ExpandItem(mouseArgs.InternalRowIndex, false);
                }

                return true;
            }
            else
            {
                return base.MouseDown(mouseArgs);
            }
        }

        /// <summary>
        /// Reports every double click as handled without acting on it, so the toggle comes only
        /// from MouseDown.
        /// </summary>
        public override bool MouseDoubleClick(MouseCellArgs mouseArgs)
        {
            return true;
        }
    }

    internal class FancyExpanderControl : TreeExpanderControl
    {
        private static ImageList plusMinuseList;

        /// <summary>
        /// The static constructor runs once before the type is first used. AddStrip cuts the
        /// resource bitmap into 11×11 frames, and Magenta pixels become transparent.
        /// </summary>
        static FancyExpanderControl()
        {
            Image selectImage = Image.FromStream(Assembly.GetAssembly(
                typeof(FancyExpanderControl)).GetManifestResourceStream(
                    "Controls.TreeTableControl.Images.GroupButtons.bmp"));
            plusMinuseList = new ImageList();
            plusMinuseList.ImageSize = new Size(11, 11);
            plusMinuseList.TransparentColor = Color.Magenta;
            plusMinuseList.Images.AddStrip(selectImage);
        }

        public override int MeasureWidth(Graphics g, TreeCellArgs cellArgs)
        {
            // Fixed width that matches the 11×11 frame size set on the image list.
            return 11;
        }

        public override void Draw(DrawCellArgs args)
        {
            Point drawPt = GetDrawPoint(args.ClipRectangle, 11, 11);

            // Frame 0 is drawn for expanded rows and frame 1 for collapsed ones.
            Image image = plusMinuseList.Images[args.Row.IsExpanded ? 0 : 1];
            args.Graphics.DrawImage(image, drawPt);
        }

    }

    internal class OrdinaryExpanderControl : TreeExpanderControl
    {
        public override int MeasureWidth(Graphics g, TreeCellArgs cellArgs)
        {
            // The width is the skin element's minimum size under the default look and feel, so it
            // follows the active skin rather than a constant.
            SkinElementInfo info = new SkinElementInfo(GridSkins.GetSkin(
                UserLookAndFeel.Default)[GridSkins.SkinPlusMinus]);
            return ObjectPainter.CalcObjectMinBounds(g, SkinElementPainter.Default, info).Width;
        }

        /// <summary>
        /// Draws the skin plus-minus glyph into the given rectangle with ImageIndex 1 for expanded
        /// and 0 for collapsed, which is the reverse of the frame order used by the bitmap strip.
        /// </summary>
        private void DrawExpander(Graphics g, Rectangle rectangle, bool expanded)
        {
            SkinElementInfo info = new SkinElementInfo(GridSkins.GetSkin(
                UserLookAndFeel.Default)[GridSkins.SkinPlusMinus]);
            Rectangle bounds = new Rectangle();
            bounds.X = rectangle.X;
            bounds.Y = rectangle.Y;
            bounds.Width = rectangle.Width;
            bounds.Height = rectangle.Height;
            info.BackAppearance = AppearanceObject.ControlAppearance;
            info.Bounds = bounds;
            // A new GraphicsCache wraps the Graphics for this one call and is disposed once the
            // glyph is drawn.
            info.Cache = new GraphicsCache(g);
            info.ImageIndex = expanded ? 1 : 0;
            ObjectPainter.DrawObject(info.Cache, SkinElementPainter.Default, info);
            info.Cache.Dispose();
        }

        public override void Draw(DrawCellArgs args)
        {
            SkinElementInfo info = new SkinElementInfo(GridSkins.GetSkin(
                UserLookAndFeel.Default)[GridSkins.SkinPlusMinus]);
            // Measures the glyph again on every draw, then centres that size in the cell and hands
            // the resulting rectangle to DrawExpander.
            Rectangle rect = ObjectPainter.CalcObjectMinBounds(args.Graphics, SkinElementPainter.Default, info);
            Point drawPt = GetDrawPoint(args.ClipRectangle, rect.Width, rect.Height);
            DrawExpander(args.Graphics, new Rectangle(drawPt.X, drawPt.Y, rect.Width, rect.Height),
                args.Row.IsExpanded);
        }
    }
}
