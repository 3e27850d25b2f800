/*
 * Table layout panel that enables double buffering on construction, reducing repaint flicker.
 */
using System.Windows.Forms;
namespace Devart.SytaTor.ZalbeLia {
    internal class CustomTableLayoutPanel : TableLayoutPanel {
        public CustomTableLayoutPanel() {
            this.DoubleBuffered = true;
        }
    }
}
