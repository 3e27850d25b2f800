// Stand-in for the DevExpress XtraBars PopupControl: the base of popup menus and popup containers.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.XtraBars
{
  [ToolboxItem(false)]
  public abstract class PopupControl : Control, DevExpress.XtraBars.ViewInfo.IPopup, DevExpress.Utils.Menu.IDXDropDownControl
  {
    void DevExpress.Utils.Menu.IDXDropDownControl.ShowDropDown(Point screenPoint)
    {
      ShowPopup(screenPoint);
    }

    void DevExpress.Utils.Menu.IDXDropDownControl.HideDropDown()
    {
      HidePopup();
    }

    bool DevExpress.Utils.Menu.IDXDropDownControl.IsOpened
    {
      get { return Opened; }
    }

    public event EventHandler Popup;

    public event EventHandler CloseUp;

    public event CancelEventHandler BeforePopup;

    protected PopupControl()
    {
      base.Visible = false;
    }

    protected PopupControl(IContainer container) : this()
    {
      if (container != null)
        container.Add(this);
    }

    public BarManager Manager { get; set; }

    public bool Opened
    {
      get { return DropDown != null && DropDown.Visible; }
    }

    /// <summary>Whether the popup is open; setting false closes it, setting true opens it where the control stands.</summary>
    public new bool Visible
    {
      get { return Opened; }
      set
      {
        if (value == Opened)
          return;
        if (!value)
          HidePopup();
        else
          ShowPopup(Manager, Parent == null ? Location : Parent.PointToScreen(Location));
      }
    }

    protected abstract ToolStripDropDown DropDown { get; }

    public void ShowPopup(Point screenPoint)
    {
      ShowPopup(Manager, screenPoint);
    }

    public virtual void ShowPopup(BarManager manager, Point screenPoint)
    {
      if (manager != null)
        Manager = manager;
      CancelEventArgs e = new CancelEventArgs();
      if (BeforePopup != null)
        BeforePopup(this, e);
      if (e.Cancel)
        return;
      PrepareDropDown();
      if (Popup != null)
        Popup(this, EventArgs.Empty);
      ToolStripDropDown dropDown = DropDown;
      dropDown.Closed -= OnDropDownClosed;
      dropDown.Closed += OnDropDownClosed;
      dropDown.Show(screenPoint);
      if (Manager != null && !Manager.SelectionInfo.OpenedPopups.Contains(this))
        Manager.SelectionInfo.OpenedPopups.Add(this);
      if (Manager != null)
      {
        barControl = new DevExpress.XtraBars.Controls.PopupMenuBarControl(dropDown);
        Manager.SelectionInfo.ActiveBarControl = barControl;
      }
    }

    private DevExpress.XtraBars.Controls.PopupMenuBarControl barControl;

    Rectangle DevExpress.XtraBars.ViewInfo.IPopup.Bounds
    {
      get { return DropDown == null ? Rectangle.Empty : DropDown.Bounds; }
    }

    public void HidePopup()
    {
      if (DropDown != null)
        DropDown.Close();
    }

    protected abstract void PrepareDropDown();

    private void OnDropDownClosed(object sender, ToolStripDropDownClosedEventArgs e)
    {
      if (Manager != null)
        Manager.SelectionInfo.OpenedPopups.Remove(this);
      if (Manager != null && barControl != null && Manager.SelectionInfo.ActiveBarControl == barControl)
        Manager.SelectionInfo.ActiveBarControl = null;
      if (barControl != null)
      {
        barControl.Dispose();
        barControl = null;
      }
      // A menu closed by a click tells its close after the clicked item has run, as the menu's owner clears the menu then.
      if (e.CloseReason == ToolStripDropDownCloseReason.ItemClicked && ((Control)sender).IsHandleCreated)
        ((Control)sender).BeginInvoke((MethodInvoker)delegate { if (CloseUp != null) CloseUp(this, EventArgs.Empty); });
      else if (CloseUp != null)
        CloseUp(this, EventArgs.Empty);
    }
  }
}
