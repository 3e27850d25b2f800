/*
 * Panel that paints double-buffered and does all its painting in WM_PAINT, to reduce flicker.
 */
using System.Windows.Forms;

namespace Devart.Shell.Compare
{
	public class MapPanel : FixedPanel
	{
		public MapPanel()
		{
			SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
		}
	}
}
