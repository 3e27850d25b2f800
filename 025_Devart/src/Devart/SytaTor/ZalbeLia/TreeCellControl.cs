/*
 * Base for cell renderers: each subclass measures and draws its cell and may handle key and mouse
 * input. An input method returns true when it consumed the event, and the defaults consume
 * nothing.
 */
using System.Windows.Forms;
using System.Drawing;

namespace Devart.SytaTor.ZalbeLia {
    internal abstract class TreeCellControl {
        protected TreeCellControl() {
        }

        public abstract int MeasureWidth(Graphics g, TreeCellArgs cellArgs);

        public abstract void Draw(DrawCellArgs args);

        protected Point GetDrawPoint(Rectangle clipRect, int width, int height) {
            // Centers content, and the +1 puts an odd leftover pixel on the left. For example, a
            // cell width of 20 and a content width of 11 give x = 5. If the content is wider than
            // the cell, the offset is negative: width 10 and content 14 give -3/2, which truncates
            // to -1.
            int x = (clipRect.Width - width + 1) / 2;
            int y = (clipRect.Height - height + 1) / 2;

            return new Point(clipRect.X + x, clipRect.Y + y);
        }

        public virtual bool KeyDown(Keys keyData, TreeCellArgs cellArgs) {
            return false;
        }

        public virtual bool MouseDown(MouseCellArgs mouseArgs) {
            return false;
        }

        public virtual bool MouseDoubleClick(MouseCellArgs mouseArgs) {
            return false;
        }
    }
}
