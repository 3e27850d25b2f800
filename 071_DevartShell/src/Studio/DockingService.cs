/*
 * Implements IDockingManager by forwarding both AddPanel overloads, by docking side or by point,
 * to the WindowManager taken from ServiceManager.Windows when the service is created.
 */
using System.Drawing;

namespace Devart.Shell.Studio
{
	internal class DockingService : IDockingManager
	{
		private readonly WindowManager windowManager = ServiceManager.Windows as WindowManager;

		public IToolWindow AddPanel(DockingSide area, string uniqueID, IToolWindowControl control, int defaultWidth)
		{
			return windowManager.AddPanel(area, uniqueID, control, defaultWidth);
		}

		public IToolWindow AddPanel(Point point, string uniqueID, IToolWindowControl control, int defaultWidth)
		{
			return windowManager.AddPanel(point, uniqueID, control, defaultWidth);
		}
	}
}
