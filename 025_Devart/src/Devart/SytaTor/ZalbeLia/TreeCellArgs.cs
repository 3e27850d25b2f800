/*
 * Argument objects for cell controls. The base class holds the owning control plus public row,
 * column and internal row index fields. DrawCellArgs adds the Graphics, clip rectangle and
 * selection and hover flags used in painting. MouseCellArgs adds a fixed mouse location and
 * button.
 */
using System.Windows.Forms;
using System.Drawing;

namespace Devart.SytaTor.ZalbeLia {
    internal class TreeCellArgs {
        private TreeTableControl control;

        /// <summary>
        /// The constructor does not set these fields; they stay null or 0 until assigned.
        /// </summary>
        public TreeTableRow Row;
        public TreeTableColumn Column;
        public int InternalRowIndex;

        public TreeCellArgs(TreeTableControl control) {
            this.control = control;
        }

        public TreeTableControl Control {
            get {
                return control;
            }
        }
    }

    internal class DrawCellArgs : TreeCellArgs {
        public Graphics Graphics;
        /// <summary>
        /// The cell's bounds; cell controls center their content in it through GetDrawPoint.
        /// </summary>
        public Rectangle ClipRectangle;
        /// <summary>
        /// Label and check-box drawing use this only together with the control's SelectionActive.
        /// </summary>
        public bool IsRowSelected;
        public bool IsMouseOver;

        public DrawCellArgs(TreeTableControl control) : base(control) {
        }
    }

    internal class MouseCellArgs : TreeCellArgs {
        private Point location;
        private MouseButtons button;

        public MouseCellArgs(TreeTableControl control, Point location, MouseButtons button) : base(control) {
            this.location = location;
            this.button = button;
        }

        public Point Location {
            get {
                return location;
            }
        }

        public MouseButtons Button {
            get {
                return button;
            }
        }
    }
}
