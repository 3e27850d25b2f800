/*
 * Dock layout manager subclass that passes its DockManager straight to the base constructor.
 */
using DevExpress.XtraBars.Docking;
using DevExpress.XtraBars.Docking.Helpers;
using DevExpress.XtraBars.Docking2010.Views.WindowsUI;
using DevExpress.XtraBars.Docking2010.Base;

namespace Devart.Shell.Controls
{
    internal class DevDockManager : DockLayoutManager
    {
	    public DevDockManager( DockManager dockManager )
        : base( dockManager )
	    {

	    }

        internal void EnsureZappedPanelsDockState()
        {
        }
    }
}
