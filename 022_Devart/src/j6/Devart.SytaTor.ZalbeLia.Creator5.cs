/*
 * A FlowLayoutPanel with double buffering turned on.
 */
using System.Windows.Forms;

namespace j6
{
  internal class BufferedFlowLayoutPanel : FlowLayoutPanel
  {
    public BufferedFlowLayoutPanel()
    {
      this.DoubleBuffered = true;
    }
  }
}
