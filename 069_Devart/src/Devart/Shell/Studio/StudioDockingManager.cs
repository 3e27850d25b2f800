/*
 * Adapts the DevExpress docking library to the shell's IDockingManager and IDockPanel interfaces.
 * StudioDockingManager takes its DockManager from the window service when constructed and wraps
 * each panel it adds in a StudioDockPanel. That wrapper forwards properties to the DevExpress
 * panel and re-raises its close and visibility events with itself as sender.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraBars.Docking;

namespace Devart.Shell.Studio
{
    internal class StudioDockingManager : IDockingManager
    {
        private DockManager dockManager;

        public StudioDockingManager()
        {
            // Requires ServiceManager.Windows to be a StudioWindowService; any other service makes
            // windowService null, and the next line then throws NullReferenceException.
            StudioWindowService windowService = ServiceManager.Windows as StudioWindowService;
            dockManager = windowService.GetDockManager();
        }

        public IDockPanel AddPanel(DockingSide side)
        {
            // The cast keeps the numeric value, so each DockingSide value must equal the matching
            // DockingStyle value.
            return new StudioDockPanel(dockManager.AddPanel((DockingStyle)side));
        }

        public IDockPanel AddPanel(Point location)
        {
            return new StudioDockPanel(dockManager.AddPanel(location));
        }

        public void RemovePanel(IDockPanel panel)
        {
            // Only panels created by this class work here; any other IDockPanel throws
            // InvalidCastException.
            StudioDockPanel studioPanel = (StudioDockPanel)panel;
            dockManager.RemovePanel(studioPanel.DockPanel);
        }
    }

    internal class StudioDockPanel : IDockPanel
    {
        public StudioDockPanel(DockPanel dockPanel)
        {
            DockPanel = dockPanel;
            // Tag points back to the wrapper, so code holding only the DevExpress panel can find
            // it.
            DockPanel.Tag = this;
            DockPanel.ClosedPanel += OnDockPanelClosed;
            DockPanel.VisibilityChanged += OnDockPanelVisibilityChanged;
        }

        internal DockPanel DockPanel { get; private set; }

        public Image Image
        {
            get { return DockPanel.Image; }
            set { DockPanel.Image = value; }
        }

        public Point FloatLocation
        {
            get { return DockPanel.FloatLocation; }
            set { DockPanel.FloatLocation = value; }
        }

        public Size FloatSize
        {
            get { return DockPanel.FloatSize; }
            set { DockPanel.FloatSize = value; }
        }

        public Size Size
        {
            get { return DockPanel.Size; }
            set { DockPanel.Size = value; }
        }

        public bool Visible
        {
            // Only Hidden counts as not visible; every other visibility state counts as visible.
            get { return DockPanel != null && DockPanel.Visibility != DockVisibility.Hidden; }
        }

        public string Caption
        {
            get { return DockPanel.TabText; }
            // One caption is copied to the window text, tab text and header; the getter reads the
            // tab text.
            set { DockPanel.Text = DockPanel.TabText = DockPanel.Header = value; }
        }

        public Control.ControlCollection Controls
        {
            get { return DockPanel.ControlContainer.Controls; }
        }

        public event EventHandler Closed;

        public event EventHandler VisibilityChanged;

        public void Close()
        {
            DockPanel.Close();
        }

        public void Show()
        {
            DockPanel.Show();
        }

        private void OnDockPanelClosed(object sender, DockPanelEventArgs e)
        {
            if (Closed != null)
                Closed(this, EventArgs.Empty);
        }

        private void OnDockPanelVisibilityChanged(object sender, VisibilityChangedEventArgs e)
        {
            if (VisibilityChanged != null)
                VisibilityChanged(this, EventArgs.Empty);
        }
    }
}
