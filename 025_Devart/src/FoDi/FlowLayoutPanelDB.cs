/*
 * Flow layout panel with double buffering turned on to reduce repaint flicker.
 */
using System.Windows.Forms;

namespace FoDi
{
	internal class FlowLayoutPanelDB : FlowLayoutPanel
	{
		public FlowLayoutPanelDB()
		{
			this.DoubleBuffered = true;
		}
	}
}
