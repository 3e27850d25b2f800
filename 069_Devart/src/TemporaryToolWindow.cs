/*
 * Tool window that removes and disposes its dock panel when it is disposed, and a flag keeps that
 * from happening more than once. InternalShow applies a pending panel size after the base show and
 * then clears it. OnClosed sends the closed notification before the base close logic runs. The two
 * nested factories capture a location or a side and create a floating or docked panel through
 * StudioDockManager.
 */
using System.Diagnostics;
using System.Drawing;
using Devart.Shell;
using DevExpress.XtraBars.Docking;

[DebuggerDisplay("{Caption} (Temporary Tool Window)")]
internal sealed class TemporaryToolWindow : ToolWindowBase
{
    private Size? _panelSize;
    private bool myIsDisposed;

    protected override void InternalShow()
    {
        base.InternalShow();

        if (_panelSize != null)
        {
            DockPanel.Size = _panelSize.Value;
            // Clearing the pending size means later shows keep whatever size the panel has at that
            // point.
            _panelSize = null;
        }
    }

    protected override void OnClosed()
    {
        NotifyClosed();
        base.OnClosed();
    }

    protected override void Dispose(bool disposing)
    {
        if (!myIsDisposed)
        {
            // With disposing false, the panel is left alone and only the flag is set.
            if (disposing && DockPanel != null)
            {
                DockPanel.RemovePanel(DockPanel);
                DockPanel.Dispose();
            }

            myIsDisposed = true;
        }

        // Base disposal runs on every call, including repeat calls after the flag is set.
        base.Dispose(disposing);
    }

    private sealed class FloatingPanelFactory
    {
        public Point location;

        internal DockPanel CreateFloatingPanel(StudioDockManager dockManager, IWindow window, string id)
        {
            return dockManager.AddFloatingPanel(location, window, id);
        }
    }

    private sealed class DockedPanelFactory
    {
        public DockingSide side;

        internal DockPanel CreateDockedPanel(StudioDockManager dockManager, IWindow window, string id)
        {
            return dockManager.AddDockedPanel(side, window, id);
        }
    }
}
