/*
 * Flow layout panel with double buffering turned on to reduce flicker when repainting.
 */
using System.Windows.Forms;

namespace Devart.SytaTor.ZalbeLia
{
    internal class CustomFlowLayoutPanel : FlowLayoutPanel
    {
        public CustomFlowLayoutPanel() 
        {
            DoubleBuffered = true;
        }
    }
}
