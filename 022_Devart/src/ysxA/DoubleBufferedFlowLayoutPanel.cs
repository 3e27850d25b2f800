/*
 * Flow layout panel that enables double buffering when constructed, reducing repaint flicker.
 */
namespace ysxA
{
    internal class DoubleBufferedFlowLayoutPanel : System.Windows.Forms.FlowLayoutPanel
    {
        public DoubleBufferedFlowLayoutPanel()
        {
            this.DoubleBuffered = true;
        }
    }
}
