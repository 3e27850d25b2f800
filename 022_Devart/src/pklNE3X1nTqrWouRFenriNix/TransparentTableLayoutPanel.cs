using System.Windows.Forms;

namespace pklNE3X1nTqrWouRFenriNix
{
    internal class TransparentTableLayoutPanel : TableLayoutPanel
    {
        public TransparentTableLayoutPanel()
        {
            // Double buffering cuts flicker when the table and its child controls repaint.
            DoubleBuffered = true;
        }
    }
}
