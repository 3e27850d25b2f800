/*
 * Gives CustomDockManager a way to pass each panel that has no child panels to the invisible-panel
 * collection's visibility handler.
 */
using DevExpress.XtraBars.Docking.Helpers;
using DevExpress.XtraBars.Docking;
using System.Collections;

namespace Devart.Shell.Studio
{
	internal class CustomDockLayoutManager : DockLayoutManager
	{
		public CustomDockLayoutManager(DockManager dockManager) : base(dockManager) { }

		internal void UpdateInvisibleCollection()
		{
			// Iterates over a copy of Panels, so changes to the panel collection during the loop
			// do not affect the loop.
			foreach (DockPanel panel in new ArrayList(DockManager.Panels))
			{
				if (panel.Count == 0)
					InvisibleCollection.OnLayoutInfoVisibleChanged(panel.DockLayout);
			}
		}
	}
}
