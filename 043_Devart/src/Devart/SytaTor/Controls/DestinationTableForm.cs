/*
 * A dialog for choosing one existing table or view from a destination control, where creating
 * objects and editing connections are switched off. The constructor resolves an object provider
 * from the container registered for the given provider id and hands it to the control. Callers
 * push the connection support, database and initial selection through SetProperty, and read the
 * choice back through SelectedObject. The OK button is enabled only while the control reports a
 * selection, and picking an item in the control performs an OK click.
 */
using System;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Devart.SytaTor.UI.Interfaces;
using Devart.Shell;
using Devart.Shell.Controls;
using Devart.Windows.Forms;

namespace Devart.SytaTor.Controls
{
  public class DestinationTableForm : SizeableDialog
  {
    private System.ComponentModel.IContainer components = null;
    private TableLayoutPanel mainPanel;
    private DestinationTableControl destinationControl;
    private SimpleButton btOk;
    private SimpleButton btCancel;

    public DestinationTableForm(string caption, Guid provider)
    {
      // UpdateLocalization has to run after InitializeComponent because it writes to buttons that
      // InitializeComponent creates.
      InitializeComponent();
      UpdateLocalization();

      Text = caption;
      IDestinationObjectProvider objProvider = ServiceManager.GetContainer(provider).Resolve<IDestinationObjectProvider>();
      // The provider is limited to tables and views before the control receives it.
      objProvider.ObjectTypes = DbObjectType.Table | DbObjectType.View;
      destinationControl.DestinationProvider = objProvider;
    }

    /// <summary>
    /// Calls BeginInit for DestinationControl.
    /// </summary>
    public void BeginInit()
    {
      destinationControl.BeginInit();
    }
    /// <summary>
    /// Calls EndInit for DestinationControl.
    /// </summary>
    public void EndInit()
    {
      destinationControl.EndInit();
    }

    /// <summary>
    /// Sets property IDataConnectionSupport to DestinationControl.
    /// </summary>
    public IDataConnectionSupport ConnectionSupport
    {
      set { destinationControl.SetProperty(DestinationProperty.ConnectionSupport, value); }
    }
    /// <summary>
    /// Sets object 'Database' to DestinationControl.
    /// </summary>
    public string Database
    {
      set { destinationControl.SetProperty(DestinationProperty.Database, value); }
    }
    /// <summary>
    /// Gets or sets a selected object.
    /// </summary>
    public IDbObject SelectedObject
    {
      // The result of GetSelectedObjects is cast straight to IDbObject, and a null result passes
      // through the cast as null.
      get { return (IDbObject)destinationControl.GetSelectedObjects(); }
      set { destinationControl.SetProperty(DestinationProperty.SelectedObject, value); }
    }

    private void destinationControl_ItemSelected(object sender, EventArgs e)
    {
      btOk.PerformClick();
    }
    private void destinationControl_BindablePropertyChanged(object sender, PropertyChangedEventArgs<DestinationProperty> e)
    {
      // Only changes to the selected object affect OK, which stays enabled while the control
      // returns a non-null selection.
      if (e.PropertyId == DestinationProperty.SelectedObject)
        btOk.Enabled = destinationControl.GetSelectedObjects() != null;
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
        components.Dispose();
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      mainPanel = new TableLayoutPanel();
      btOk = new SimpleButton();
      btCancel = new SimpleButton();
      mainPanel.SuspendLayout();
      SuspendLayout();
      // 
      // destinationControl
      // 
      destinationControl = new DestinationTableControl();
      destinationControl.AllowCreatingObjects = false;
      destinationControl.AllowEditConnections = false;
      destinationControl.Margin = Paddings.DefaultMargin;
      destinationControl.Name = "destinationControl";
      destinationControl.ShowConnections = false;
      destinationControl.ShowServerVersion = false;
      destinationControl.ItemSelected += destinationControl_ItemSelected;
      destinationControl.BindablePropertyChanged += destinationControl_BindablePropertyChanged;
      // 
      // mainPanel
      // 
      mainPanel.ColumnCount = 3;
      mainPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
      mainPanel.ColumnStyles.Add(new ColumnStyle());
      mainPanel.ColumnStyles.Add(new ColumnStyle());
      mainPanel.Controls.Add(destinationControl, 0, 0);
      mainPanel.Controls.Add(btOk, 1, 1);
      mainPanel.Controls.Add(btCancel, 2, 1);
      mainPanel.SetColumnSpan(destinationControl, 3);
      mainPanel.Dock = DockStyle.Fill;
      mainPanel.Location = new System.Drawing.Point(0, 0);
      mainPanel.Margin = new Padding(0);
      mainPanel.Name = "mainPanel";
      mainPanel.RowCount = 2;
      mainPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
      mainPanel.RowStyles.Add(new RowStyle());
      mainPanel.Size = new System.Drawing.Size(370, 466);
      mainPanel.TabIndex = 0;
      // 
      // btOk
      // 
      btOk.DialogResult = DialogResult.OK;
      btOk.Enabled = false;
      btOk.Location = new System.Drawing.Point(208, 435);
      btOk.Margin = new Padding(0, 0, 4, 8);
      btOk.Name = "btOk";
      btOk.Size = new System.Drawing.Size(75, 23);
      btOk.TabIndex = 1;
      btOk.Text = "Ok";
      // 
      // btCancel
      // 
      btCancel.DialogResult = DialogResult.Cancel;
      btCancel.Location = new System.Drawing.Point(287, 435);
      btCancel.Margin = new Padding(0, 0, 8, 8);
      btCancel.Name = "btCancel";
      btCancel.Size = new System.Drawing.Size(75, 23);
      btCancel.TabIndex = 2;
      btCancel.Text = "Cancel";
      // 
      // DestinationTableForm
      // 
      AcceptButton = btOk;
      AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      AutoScaleMode = AutoScaleMode.Font;
      CancelButton = btCancel;
      ClientSize = new System.Drawing.Size(370, 466);
      Controls.Add(mainPanel);
      Name = "DestinationTableForm";
      mainPanel.ResumeLayout(false);
      mainPanel.PerformLayout();
      ResumeLayout(false);
    }
    
    /// <summary>
    /// Replaces the literal button texts set in InitializeComponent with resource strings.
    /// </summary>
    private void UpdateLocalization()
    {
      btOk.Text = UIRes.DestinationTableForm_btOk_Text;
      btCancel.Text = UIRes.DestinationTableForm_btCancel_Text;
    }
  }
}
