/*
 * A flow layout panel that paints through an off-screen buffer to reduce flicker.
 */
using System.Windows.Forms;
namespace Layout.Controls
{
    internal class DoubleBufferedFlowPanel : FlowLayoutPanel
    {
        public DoubleBufferedFlowPanel()
        {
            // DoubleBuffered is protected on Control, so only a subclass can set it.
            DoubleBuffered = true;
        }
    }
}
