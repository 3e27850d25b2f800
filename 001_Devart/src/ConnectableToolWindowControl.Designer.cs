using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.Drawing;
using Devart.SytaTor;
using Devart.Shell;
using Devart.Shell.Controls;
using Devart.Shell.Utils;

#region ConnectableToolWindowControl

partial class ConnectableToolWindowControl
{
  private void InitializeComponent()
  {
    this.components = new System.ComponentModel.Container();
    this.cbConnectionList = new DevExpress.XtraBars.BarEditItem();
    this.timer = new System.Windows.Forms.Timer();
    this.cbConnectionListEdit = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
    ((System.ComponentModel.ISupportInitialize)barManager).BeginInit();
    ((System.ComponentModel.ISupportInitialize)barAndDockingController).BeginInit();
    this.SuspendLayout();
  
    this.barManager.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
      this.cbConnectionList});
    this.toolBar.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
      new DevExpress.XtraBars.LinkPersistInfo(this.cbConnectionList)});
    // 
    // cbConnectionList
    // 
    this.cbConnectionList.Id = 1;
    this.cbConnectionList.Name = "cbConnectionList";
    this.cbConnectionList.Edit = this.cbConnectionListEdit;
    this.cbConnectionList.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.Caption;
    this.cbConnectionList.Width = 150;

    this.cbConnectionListEdit.AutoComplete = false;
    this.cbConnectionListEdit.AllowFocused = true;
    this.cbConnectionListEdit.DropDownRows = 25;        // Max rows at the same time
    this.cbConnectionListEdit.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;  
    this.cbConnectionListEdit.SelectedIndexChanged += new EventHandler(cbConnectionListEdit_SelectedIndexChanged);
    this.cbConnectionListEdit.QueryPopUp += new CancelEventHandler(cbConnectionListEdit_QueryPopUp);

    // 
    // timer
    // 
    this.timer.Interval = 200;
    this.timer.Tick += new EventHandler(this.timer_Tick);
    // 
    // ConnectableToolWindowControl
    // 
    this.Name = "ConnectableToolWindowControl";
    ((System.ComponentModel.ISupportInitialize)barAndDockingController).EndInit();
    ((System.ComponentModel.ISupportInitialize)barManager).EndInit();
    this.ResumeLayout(false);
  }

  #region Handlers

  private void cbConnectionListEdit_SelectedIndexChanged(object sender, EventArgs e)
  {
    HandleConnectionSelection();
  }

  private void timer_Tick(object sender, EventArgs e)
  {
    this.timer.Stop();
    UpdateConnectionSupportList();
  }

  private void cbConnectionListEdit_QueryPopUp(object sender, CancelEventArgs e)
  {
    if (this.timer.Enabled || this.reloadConnectionList)
      UpdateConnectionSupportList();
  }

  private void Service_ConnectionAdded(object sender, Devart.SytaTor.IDataConnection connection)
  {
    ReloadOnShow();
  }

  private void Service_ConnectionRemoved(object sender, Devart.SytaTor.IDataConnection connection)
  {
    ReloadOnShow();
  }

  private void Service_NodeMoved(object sender, NodeAddedEventArgs e)
  {
    ReloadOnShow();
  }

  private void Service_SubNodeChanged(object sender, NodeEventArgs e)
  {
    ReloadOnShow();
  }

  #endregion

  private void Shell_ModulesUnloading(object sender, ModulesUnloadingEventArgs e)
  {
    ServiceManager.Shell.ModulesUnloading -= new ModulesUnloadingEventHandler(Shell_ModulesUnloading);
    this.modulesUnloading = true;
  }

  private void cbConnectionListEdit_DrawItem(object sender, ListBoxDrawItemEventArgs e)
  {
    IDataConnection connection = DataConnectionManager.GetCurrentConnection(false);
    string text = connection == null ? null : connection.Name;
    if (text == null ||
      (this.SytaTorCommandsEnable && e.Index == 0) ||
      (e.Item != null && e.Item.ToString() != text))
    {
      Brush backgroundBrush, foregroundBrush;
      if ((e.State & DrawItemState.Selected) != 0)
      {
        backgroundBrush = SystemBrushes.Highlight;
        foregroundBrush = SystemBrushes.HighlightText;
      }
      else  
      {
        backgroundBrush = SystemBrushes.Window;
        foregroundBrush = SystemBrushes.WindowText;
      }
      e.Graphics.FillRectangle(backgroundBrush, e.Bounds);
      e.Graphics.DrawString(e.Item.ToString(), oldCbConnectionListEditFont, foregroundBrush, e.Bounds.Left, e.Bounds.Top + 2);
      e.Handled = true;
    }
  }

  private DevExpress.XtraBars.BarEditItem cbConnectionList;

  private System.Windows.Forms.Timer timer;
  private RepositoryItemComboBox cbConnectionListEdit;

  private System.ComponentModel.IContainer components;
}

#endregion
