/*
 * Table layout panel with double buffering turned on to reduce flicker when repainting.
 */
using System.Windows.Forms;

namespace Devart.SytaTor.ZalbeLia
{
    internal class CustomTableLayoutPanel : TableLayoutPanel
    {
        public CustomTableLayoutPanel()
        {
            DoubleBuffered = true;
        }
    }
}
