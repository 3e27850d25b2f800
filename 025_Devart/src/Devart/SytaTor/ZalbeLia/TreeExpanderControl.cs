/*
 * Shared input handling for expander cells. Right expands a collapsed row, Left collapses an
 * expanded one, and a left click toggles. Each handled case returns true; other input goes to the
 * base, which returns false. Subclasses add only measuring and drawing.
 */
using System.Windows.Forms;

namespace Devart.SytaTor.ZalbeLia {
    internal abstract class TreeExpanderControl : TreeCellControl {
        public override bool KeyDown(Keys keyData, TreeCellArgs cellArgs) {
            // Right on a row that is already expanded is not handled here and returns false
            // through the base.
            if (keyData == Keys.Right && !cellArgs.Row.IsExpanded) {
                cellArgs.Control.ExpandItem(cellArgs.InternalRowIndex, false);
                return true;
            } else if (keyData == Keys.Left && cellArgs.Row.IsExpanded) {
                cellArgs.Control.CollapseItem(cellArgs.InternalRowIndex);
                return true;
            }

            return base.KeyDown(keyData, cellArgs);
        }

        /// <summary>
        /// Only the left button toggles; other buttons go to the base and return false.
        /// </summary>
        public override bool MouseDown(MouseCellArgs mouseArgs) {
            if (mouseArgs.Button == MouseButtons.Left) {
                if (mouseArgs.Row.IsExpanded) {
                    mouseArgs.Control.CollapseItem(mouseArgs.InternalRowIndex);
                } else {
                    mouseArgs.Control.ExpandItem(mouseArgs.InternalRowIndex, false);
                }

                return true;
            }

            return base.MouseDown(mouseArgs);
        }

        /// <summary>
        /// Reports double clicks as handled without any expand or collapse.
        /// </summary>
        public override bool MouseDoubleClick(MouseCellArgs mouseArgs) {
            return true;
        }
    }
}
