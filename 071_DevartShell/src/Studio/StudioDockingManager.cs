/*
 * Adapts the DevExpress DockManager owned by the studio window service to the IDockingManager and
 * IDockPanel interfaces. StudioDockingManager creates or removes DevExpress panels and wraps each
 * one in a StudioDockPanel. The wrapper forwards its properties and methods to the wrapped panel
 * and re-raises the panel's close and visibility events with itself as sender.
 */
using System;
using Devart.Shell.Controls.Docking;
using System.Drawing;
using DevExpress.XtraBars.Docking;
using System.Windows.Forms;
using DockingStyle = DevExpress.XtraBars.Docking.DockingStyle;
using SplitterPosition = DevExpress.XtraBars.Docking.SplitterPosition;

namespace Devart.Shell.Studio
{
  class StudioDockingManager : IDockingManager
  {
    private DevExpress.XtraBars.Docking.DockManager dockManager;

    /// <summary>
    /// Requires ServiceManager.Windows to be a StudioWindowService; otherwise the as-cast gives
    /// null and reading DockingManager throws NullReferenceException.
    /// </summary>
    public StudioDockingManager()
    {
      var windowService = ServiceManager.Windows as StudioWindowService;
      dockManager = windowService.DockingManager;
    }

    public IDockPanel AddPanel(DockingSide dockStyle)
    {
      // Converts by number, so each DockingSide value must equal the DockingStyle value for the
      // same side.
      var result = (int)dockStyle;
      return new StudioDockPanel(dockManager.AddPanel((DockingStyle)result));
    }

    public IDockPanel AddPanel(Point location)
    {
      return new StudioDockPanel(dockManager.AddPanel(location));
    }

    /// <summary>
    /// Accepts only panels created by this class; any other IDockPanel makes the cast throw
    /// InvalidCastException.
    /// </summary>
    public void RemovePanel(IDockPanel dockPanel)
    {
      var panel = (StudioDockPanel)dockPanel;
      dockManager.RemovePanel(panel.DockPanel);
    }
  }

  class StudioDockPanel : IDockPanel
  {

    /// <summary>
    /// Tag points back to the wrapper so code holding the DevExpress panel can reach it, and the
    /// two subscriptions turn panel events into this wrapper's Closed and VisibilityChanged.
    /// </summary>
    public StudioDockPanel(DevExpress.XtraBars.Docking.DockPanel panel)
    {
      this.DockPanel = panel;
      this.DockPanel.Tag = this;

      this.DockPanel.ClosedPanel += DockPanel_ClosedPanel;
      this.DockPanel.VisibilityChanged += DockPanel_VisibilityChanged;
    }

    internal DevExpress.XtraBars.Docking.DockPanel DockPanel
    {
      get;
      private set;
    }

    #region IDockPanel implementation

    public Image Image
    {
      get
      {
        return DockPanel.Image;
      }
      set
      {
        DockPanel.Image = value;
      }
    }

    public System.Drawing.Point FloatLocation
    {
      get
      {
        return DockPanel.FloatLocation;
      }
      set
      {
        DockPanel.FloatLocation = value;
      }
    }

    public System.Drawing.Size FloatSize
    {
      get
      {
        return DockPanel.FloatSize;
      }
      set
      {
        DockPanel.FloatSize = value;
      }
    }

    public System.Drawing.Size Size
    {
      get
      {
        return DockPanel.Size;
      }
      set
      {
        DockPanel.Size = value;
      }
    }

    public bool Visible
    {
      get
      {
        // Any visibility state other than Hidden counts as visible.
        return DockPanel != null && DockPanel.Visibility != DockVisibility.Hidden;
      }
    }

    public string Caption
    {
      get
      {
        return DockPanel.TabText;
      }
      set
      {
        // Writes the same text to tab, header and window text so all three agree; the getter reads
        // only TabText.
        DockPanel.TabText = DockPanel.Header = DockPanel.Text = value;
      }
    }

    public void Close()
    {
      DockPanel.Close();
    }

    public void Show()
    {
      DockPanel.Show();
    }

    #endregion

    #region DockPanel events

    private void DockPanel_ClosedPanel(object sender, DockPanelEventArgs e)
    {
      if (Closed != null)
        Closed(this, EventArgs.Empty);
    }

    private void DockPanel_VisibilityChanged(object sender, VisibilityChangedEventArgs e)
    {
      if (VisibilityChanged != null)
        VisibilityChanged(this, EventArgs.Empty);
    }
    #endregion

    #region IDockPanel events

    public event EventHandler Closed;
    public event EventHandler VisibilityChanged;

    #endregion

    /// <summary>
    /// Child controls live in the panel's ControlContainer rather than in the panel itself.
    /// </summary>
    public System.Windows.Forms.Control.ControlCollection Controls
    {
      get { return DockPanel.ControlContainer.Controls; }
    }

  }
}
