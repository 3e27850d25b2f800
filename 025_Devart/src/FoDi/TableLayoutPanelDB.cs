/*
 * Table layout panel with double buffering turned on to reduce repaint flicker.
 */
using System.Windows.Forms;

namespace FoDi
{
	internal class TableLayoutPanelDB : TableLayoutPanel
	{
		public TableLayoutPanelDB()
		{
			this.DoubleBuffered = true;
		}
	}
}
