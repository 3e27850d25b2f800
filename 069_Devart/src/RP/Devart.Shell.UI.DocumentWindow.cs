/*
 * Adapts a DevExpress DockPanel to IDockPanel: the properties read and write the panel directly,
 * and the panel's ClosedPanel and VisibilityChanged events are raised again as plain EventHandler
 * events with this wrapper as sender. The constructor stores the wrapper in the panel's Tag, so
 * code holding the panel can get back to it.
 */
namespace RP {
    using System;
    using System.Windows.Forms;
    using DevExpress.XtraBars.Docking;
    using Devart.Shell;
    using Devart.Shell.Controls.Docking;

    /// <summary>
    /// Represents a wrapper for an <see cref="DevExpress.XtraBars.Docking.DockPanel"/>.
    /// </summary>
    internal class ControlDockPanel : IDockPanel {
        #region implementation
        private DockPanel dockPanel;

        public ControlDockPanel(DockPanel dockPanel) {
            this.DockPanel = dockPanel;
            this.DockPanel.Tag = this;

            this.DockPanel.ClosedPanel += new DockPanelEventHandler(this.OnClosedPanel);
            this.DockPanel.VisibilityChanged += new VisibilityChangedEventHandler(this.OnVisibilityChanged);
        }

        internal DockPanel DockPanel {
            get { return this.dockPanel; }
            private set { this.dockPanel = value; }
        }

        public System.Drawing.Image Image {
            get { return this.DockPanel.Image; }
            set { this.DockPanel.Image = value; }
        }

        public System.Drawing.Point FloatLocation {
            get { return this.DockPanel.FloatLocation; }
            set { this.DockPanel.FloatLocation = value; }
        }

        public System.Drawing.Size FloatSize {
            get { return this.DockPanel.FloatSize; }
            set { this.DockPanel.FloatSize = value; }
        }

        public System.Drawing.Size Size {
            get { return this.DockPanel.Size; }
            set { this.DockPanel.Size = value; }
        }

        public bool Visible {
            get {
                // Only Hidden counts as invisible; AutoHide and Visible both report true, and a
                // null panel reports false.
                return this.DockPanel != null && this.DockPanel.Visibility != DevExpress.XtraBars.Docking.DockVisibility.Hidden;
            }
        }

        public string Caption {
            get { return this.DockPanel.TabText; }
            set {
                // One value is written to Text, TabText and Header together; the getter reads
                // TabText.
                this.DockPanel.Text = this.DockPanel.TabText = this.DockPanel.Header = value;
            }
        }

        public void Close() {
            this.DockPanel.Close();
        }

        public void Show() {
            this.DockPanel.Show();
        }

        private void OnClosedPanel(object sender, DockPanelEventArgs eventArgs) {
            // Raised only when there are subscribers, and the panel's event arguments are replaced
            // by EventArgs.Empty.
            if (this.Closed != null) {
                this.Closed(this, EventArgs.Empty);
            }
        }

        private void OnVisibilityChanged(object sender, VisibilityChangedEventArgs eventArgs) {
            if (this.VisibilityChanged != null) {
                this.VisibilityChanged(this, EventArgs.Empty);
            }
        }

        public event EventHandler Closed;

        public event EventHandler VisibilityChanged;

        public System.Windows.Forms.Control.ControlCollection Controls {
            // Returns the panel's content container collection, so added controls land in the
            // panel's client area.
            get { return this.DockPanel.ControlContainer.Controls; }
        }
        #endregion
    }
}
