/*
 * Defines the argument objects passed to tree table cell renderers and the abstract base that each
 * renderer derives from. A caller fills a TreeCellArgs, or its drawing or mouse variant, with the
 * row, column and internal row index. It then calls MeasureWidth, Draw or one of the input hooks
 * on a cell control. The input hooks return true when the cell consumed the event, and the base
 * versions return false, so unhandled input stays with the caller.
 */
namespace Devart.SytaTor.ZalbeLia
{
    using System.Windows.Forms;
    using System.Drawing;
    using DevExpress.Skins;
    using DevExpress.LookAndFeel;
    using DevExpress.Utils.Drawing;
    using DevExpress.Utils;

    internal class TreeCellArgs
    {
        private TreeTableControl control;
        public TreeTableRow Row;
        public TreeTableColumn Column;
        /// <summary>
        /// This is the index that TreeTableControl members such as ExpandItem, CollapseItem,
        /// GetProperty and GetTreeTableRow receive in the derived controls.
        /// </summary>
        public int InternalRowIndex;

        public TreeCellArgs(TreeTableControl control)
        {
            this.control = control;
        }

        public TreeTableControl Control
        {
            get
            {
                return control;
            }
        }
    }

    internal class DrawCellArgs : TreeCellArgs
    {
        public Graphics Graphics;
        public Rectangle ClipRectangle;
        public bool IsRowSelected;
        /// <summary>
        /// Renderers read these flags to choose the selection colour or the hot and pressed look.
        /// </summary>
        public bool IsMouseOver;

        public DrawCellArgs(TreeTableControl control) : base(control)
        {
        }
    }

    internal class MouseCellArgs : TreeCellArgs
    {
        private Point location;
        private MouseButtons button;

        public MouseCellArgs(TreeTableControl control, Point location, MouseButtons button) : base(control)
        {
            this.location = location;
            this.button = button;
        }

        public Point Location
        {
            get
            {
                return location;
            }
        }

        public MouseButtons Button
        {
            get
            {
                return button;
            }
        }
    }

    internal abstract class TreeCellControl
    {
        public abstract int MeasureWidth(Graphics g, TreeCellArgs cellArgs);
        public abstract void Draw(DrawCellArgs args);

        /// <summary>
        /// Centres a width-by-height box inside clipRect, and the +1 rounds an odd leftover up. For
        /// example, a clip width of 20 and a width of 11 give an x offset of (20-11+1)/2 = 5. A box
        /// larger than the clip gets a negative offset, so 8 and 11 give -1 and the content spills
        /// past both edges.
        /// </summary>
        protected Point GetDrawPoint(Rectangle clipRect, int width, int height)
        {
            int x = (clipRect.Width - width + 1) / 2;
            int y = (clipRect.Height - height + 1) / 2;
            return new Point(clipRect.X + x, clipRect.Y + y);
        }

        /// <summary>
        /// Returning false here means the cell did not handle the event.
        /// </summary>
        public virtual bool KeyDown(Keys keyData, TreeCellArgs cellArgs)
        {
            return false;
        }

        public virtual bool MouseDown(MouseCellArgs mouseArgs)
        {
            return false;
        }

        public virtual bool MouseDoubleClick(MouseCellArgs mouseArgs)
        {
            return false;
        }
    }
}
