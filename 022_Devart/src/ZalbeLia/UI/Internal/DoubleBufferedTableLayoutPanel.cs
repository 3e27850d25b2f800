/*
 * TableLayoutPanel subclass that turns on double buffering when it is constructed.
 */
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace ZalbeLia.UI.Internal
{
    internal class DoubleBufferedTableLayoutPanel : TableLayoutPanel
    {
        public DoubleBufferedTableLayoutPanel()
        {
            // DoubleBuffered is protected on Control, so only a subclass can set it.
            DoubleBuffered = true;
        }
    }
}
