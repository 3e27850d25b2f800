/*
 * A TableLayoutPanel that only turns on double buffering when it is constructed.
 */
using System.Windows.Forms;

namespace TransparentPanels
{
    internal class TransparentTableLayoutPanel : TableLayoutPanel
    {
        public TransparentTableLayoutPanel()
        {
            DoubleBuffered = true;
        }
    }
}
