/*
 * Dialog that wraps ConnectionAdvancedEditorFrame with OK and Cancel buttons to edit an existing
 * connection's string. The constructor seeds the frame with the vendor and a builder created from
 * the vendor's provider factory, loaded with the connection's current string. On load the saved
 * window position and size are restored and the frame's UpdateState raises the status event that
 * enables or disables OK; on close position and size are saved again under the form's Name. The
 * caller reads the edited builder through GetConnectionBuilder and the modified flag through
 * IsModified.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Data.Common;
using System.Windows.Forms;

namespace Devart.SSIS.Common.Design
{
  using Devart.SSIS;

  internal class ConnectionBuilderDialog : Form
  {
    #region Designer generated code

    private ConnectionAdvancedEditorFrame connectionAdvancedEditorFrame;

    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.Container components = null;
    internal Button ButtonCancel;
    internal Button ButtonOk;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
        components.Dispose();

      base.Dispose(disposing);
    }

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.ButtonCancel = new System.Windows.Forms.Button();
      this.ButtonOk = new System.Windows.Forms.Button();
      this.connectionAdvancedEditorFrame = new Devart.SSIS.Common.Design.ConnectionAdvancedEditorFrame();
      this.SuspendLayout();

      this.ButtonCancel.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
      this.ButtonCancel.DialogResult = DialogResult.Cancel;
      this.ButtonCancel.Location = new Point(223, 404);
      this.ButtonCancel.Name = "btCancel";
      this.ButtonCancel.Size = new Size(75, 23);
      this.ButtonCancel.TabIndex = 2;
      this.ButtonCancel.Text = "Cancel";
      this.ButtonCancel.Click += new EventHandler(this.btCancel_Click);

      this.ButtonOk.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
      this.ButtonOk.DialogResult = DialogResult.OK;
      this.ButtonOk.Location = new Point(143, 404);
      this.ButtonOk.Name = "btOK";
      this.ButtonOk.Size = new Size(75, 23);
      this.ButtonOk.TabIndex = 1;
      this.ButtonOk.Text = "OK";
      this.ButtonOk.Click += new EventHandler(this.btOK_Click);

      this.connectionAdvancedEditorFrame.Anchor = ((AnchorStyles)(AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right));
      this.connectionAdvancedEditorFrame.Font = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((Byte)(204)));
      this.connectionAdvancedEditorFrame.Location = new Point(0, 0);
      this.connectionAdvancedEditorFrame.Name = "connectionAdvancedEditorFrame";
      this.connectionAdvancedEditorFrame.Size = new Size(308, 437);
      this.connectionAdvancedEditorFrame.TabIndex = 3;
      this.connectionAdvancedEditorFrame.AddStatusListener(new ConnectionChangedHandler(this.OnConnectionChanged));

      this.CancelButton = this.ButtonCancel;
      this.ClientSize = new System.Drawing.Size(308, 436);
      this.Controls.Add(this.ButtonCancel);
      this.Controls.Add(this.ButtonOk);
      this.Controls.Add(this.connectionAdvancedEditorFrame);
      this.Font = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((Byte)(204)));
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.MinimumSize = new Size(314, 457);
      this.Name = "ConnectionAdvancedEditorForm";
      this.StartPosition = FormStartPosition.CenterScreen;
      this.Text = "Connection Manager Editor";

      this.Load += new EventHandler(this.OnLoad);
      this.ResumeLayout(false);
    }

    #endregion

    public ConnectionBuilderDialog()
    {
      InitializeComponent();
      this.ShowInTaskbar = false;
      this.FormClosed += new FormClosedEventHandler(this.OnFormClosed);
    }

    /// <summary>
    /// When either argument is null the dialog keeps an unbound frame and no icon. The builder is
    /// bound to the frame before its ConnectionString is assigned, so the grid edits the instance
    /// holding the existing values; any failure is shown and construction continues.
    /// </summary>
    public ConnectionBuilderDialog(IDbConnection dbConnection, ComponentDescriptor vendor)
      : this()
    {
      if (dbConnection == null || vendor == null)
        return;

      try
      {
        this.connectionAdvancedEditorFrame.SetVendor(vendor);
        this.connectionAdvancedEditorFrame.SetConnectionStringBuilder(vendor.GetProviderFactory().CreateConnectionStringBuilder());
        this.connectionAdvancedEditorFrame.GetConnectionStringBuilder().ConnectionString = dbConnection.ConnectionString;
      }
      catch (Exception e)
      {
        ErrorReporter.ShowException(e);
      }
      Icon = vendor.GetConnectionIcon();
      AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      AutoScaleMode = AutoScaleMode.Font;
    }

    private string GetCurrentConnectionString()
    {
      return this.connectionAdvancedEditorFrame.GetConnectionStringBuilder() == null || this.connectionAdvancedEditorFrame.GetConnectionStringBuilder().ConnectionString == null
        ? string.Empty : this.connectionAdvancedEditorFrame.GetConnectionStringBuilder().ConnectionString;
    }

    private void btCancel_Click(object sender, EventArgs e)
    {
      Close();
    }

    private void btOK_Click(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// UpdateState runs after the form state is restored, so the OK button reflects the loaded
    /// string when the dialog appears.
    /// </summary>
    private void OnLoad(object sender, EventArgs e)
    {
      FormStateStore.LoadFormState(Name, this);
      this.connectionAdvancedEditorFrame.UpdateState();
    }

    /// <summary>
    /// Name is fixed in InitializeComponent, so every instance of this dialog shares one registry
    /// entry.
    /// </summary>
    private void OnFormClosed(object sender, EventArgs e)
    {
      FormStateStore.SaveFormState(Name, this);
    }

    /// <summary>
    /// Registered in InitializeComponent; OK stays enabled only while the frame reports a
    /// connection string.
    /// </summary>
    private void OnConnectionChanged(object sender, ConnectionChangedEventArgs e)
    {
      ButtonOk.Enabled = e.Enabled;
    }

    public DbConnectionStringBuilder GetConnectionBuilder()
    {
      return this.connectionAdvancedEditorFrame.GetConnectionStringBuilder();
    }

    /// <summary>
    /// True after a successful Test Connection in the frame, unless cleared through SetModified.
    /// </summary>
    internal bool IsModified()
    {
      return this.connectionAdvancedEditorFrame.IsFrameModified();
    }

    internal void SetModified(bool value)
    {
      this.connectionAdvancedEditorFrame.SetFrameModified(value);
    }
  }
}
