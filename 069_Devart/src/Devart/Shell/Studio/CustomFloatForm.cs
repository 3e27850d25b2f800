using System;
using System.Windows.Forms;
using DevExpress.XtraBars.Docking;

namespace Devart.Shell.Studio
{
    /// <summary>
    /// Custom floating docking window.
    /// </summary>
    class CustomFloatForm : FloatForm
    {
        /// <summary>
        /// Handler for float window activation event.
        /// Simulates a panel change when activation leaves the active panel unchanged.
        /// </summary>
        /// <param name="e">Event arguments.</param>
        protected override void OnActivated(EventArgs e)
        {
            // The active panel must be captured before base.OnActivated runs, since base
            // activation may change it; comparing afterwards detects whether activation left it
            // unchanged.
            DockPanel activePanel = DockManager.ActivePanel;
            base.OnActivated(e);

            // Raised only when the panel stayed the same, because a real change already signals
            // the layout.
            if (activePanel == DockManager.ActivePanel)
            {
                ((CustomDockManager)DockManager).SimulatePanelChange();
            }
        }
    }
}
