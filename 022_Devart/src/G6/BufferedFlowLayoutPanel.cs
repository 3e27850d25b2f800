/*
 * A flow layout panel that turns on double-buffered painting in its constructor.
 */
using System.Windows.Forms;
namespace G6
{
	internal class BufferedFlowLayoutPanel : FlowLayoutPanel
	{
		public BufferedFlowLayoutPanel()
		{
			base.DoubleBuffered = true;
		}
	}
}
