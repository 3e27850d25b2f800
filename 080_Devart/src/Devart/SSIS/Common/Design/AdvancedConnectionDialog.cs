/*
 * Shows a modal editor for a database connection string. The constructor copies an existing
 * connection's string into a provider-specific builder held by an embedded editor frame, and the
 * caller reads that builder back through ConnectionBuilder after the dialog closes. On load the
 * saved window layout is restored and the frame's state is refreshed. From then on the frame's
 * StateChanged event decides whether OK is enabled, and closing the form saves the layout again.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Drawing;
using System.Windows.Forms;

namespace Devart.SSIS.Common.Design
{
   internal class AdvancedConnectionDialog : Form
   {
	  private ConnectionAdvancedEditorFrame editorFrame;
	  private IContainer components;
	  internal System.Windows.Forms.Button cancelButton;
	  internal System.Windows.Forms.Button okButton;

	  public AdvancedConnectionDialog()
	  {
		 this.InitializeComponent();
		 ShowInTaskbar = false;
		 FormClosed += FormClosed_Handler;
	  }

	  public AdvancedConnectionDialog(IDbConnection connection, ComponentBase vendor)
	: this()
	  {
		 // With a null connection or vendor the frame keeps no vendor or builder, and the icon and
		 // scaling below are not set, so ConnectionBuilder then returns null.
		 if (connection == null || vendor == null)
			return;
		 // A failure to create or fill the builder is shown to the user rather than thrown, so the
		 // dialog still opens, possibly without a builder.
		 try
		 {
			editorFrame.Vendor = vendor;
			editorFrame.ConnectionStringBuilder = vendor.GetProviderFactory().CreateConnectionStringBuilder();
			editorFrame.ConnectionStringBuilder.ConnectionString = connection.ConnectionString;
		 }
		 catch (Exception ex)
		 {
			MessageLog.ShowException(ex);
		 }
		 this.Icon = vendor.GetLargeIcon();
		 this.AutoScaleDimensions = new SizeF(6f, 13f);
		 this.AutoScaleMode = AutoScaleMode.Font;
	  }

	  public DbConnectionStringBuilder ConnectionBuilder => editorFrame.ConnectionStringBuilder;

	  private string GetConnectionString()
	  {
		 if (editorFrame.ConnectionStringBuilder == null || editorFrame.ConnectionStringBuilder.ConnectionString == null)
			return string.Empty;
		 return editorFrame.ConnectionStringBuilder.ConnectionString;
	  }

	  private void btCancel_Click(object sender, EventArgs e) => this.Close();

	  private void btOK_Click(object sender, EventArgs e)
	  {
	  }

	  internal bool IsDirty
	  {
		 get => editorFrame.IsDirty;
		 set => this.editorFrame.IsDirty = value;
	  }

	  private void Load_Handler(object sender, EventArgs e)
	  {
		 // The layout key is the form Name set in InitializeComponent. RefreshState runs
		 // afterwards so that the OK button reflects the loaded connection string.
		 FormLayoutStore.RestoreFormLayout(this.Name, (Form)this);
		 this.editorFrame.RefreshState();
	  }

	  private void FormClosed_Handler(object sender, EventArgs e) => FormLayoutStore.SaveFormLayout(this.Name, (Form)this);

	  /// <summary>
	  /// Raised by the frame whenever its state is recalculated; OK's Enabled is set from e.a of
	  /// those args.
	  /// </summary>
	  private void TestConnection_Handler(object sender, ConnectionChangedArgs e) => this.okButton.Enabled = e.a;

	  protected override void Dispose(bool disposing)
	  {
		 if (disposing && this.components != null)
			this.components.Dispose();
		 base.Dispose(disposing);
	  }

	  private void InitializeComponent()
	  {
		 this.cancelButton = new System.Windows.Forms.Button();
		 this.okButton = new System.Windows.Forms.Button();
		 this.editorFrame = new ConnectionAdvancedEditorFrame();
		 this.SuspendLayout();
		 this.cancelButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
		 this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
		 this.cancelButton.Location = new System.Drawing.Point(223, 404);
		 this.cancelButton.Name = "btCancel";
		 this.cancelButton.Size = new System.Drawing.Size(75, 23);
		 this.cancelButton.TabIndex = 2;
		 this.cancelButton.Text = "Cancel";
		 this.cancelButton.Click += new System.EventHandler(this.btCancel_Click);
		 this.okButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
		 this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
		 this.okButton.Location = new System.Drawing.Point(143, 404);
		 this.okButton.Name = "btOK";
		 this.okButton.Size = new System.Drawing.Size(75, 23);
		 this.okButton.TabIndex = 1;
		 this.okButton.Text = "OK";
		 this.okButton.Click += new System.EventHandler(this.btOK_Click);
		 this.editorFrame.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
		 this.editorFrame.Font = new System.Drawing.Font("Tahoma", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (byte)204);
		 this.editorFrame.Location = new System.Drawing.Point(0, 0);
		 this.editorFrame.Name = "connectionAdvancedEditorFrame";
		 this.editorFrame.Size = new System.Drawing.Size(308, 437);
		 this.editorFrame.TabIndex = 3;
		 this.editorFrame.StateChanged += new ComponentEventHandler(this.TestConnection_Handler);
		 this.CancelButton = (System.Windows.Forms.IButtonControl)this.cancelButton;
		 this.ClientSize = new System.Drawing.Size(308, 436);
		 this.Controls.Add((System.Windows.Forms.Control)this.cancelButton);
		 this.Controls.Add((System.Windows.Forms.Control)this.okButton);
		 this.Controls.Add((System.Windows.Forms.Control)this.editorFrame);
		 this.Font = new System.Drawing.Font("Tahoma", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (byte)204);
		 this.MaximizeBox = false;
		 this.MinimizeBox = false;
		 this.MinimumSize = new System.Drawing.Size(314, 457);
		 this.Name = "ConnectionAdvancedEditorForm";
		 this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
		 this.Text = "Connection Manager Editor";
		 this.Load += new System.EventHandler(this.Load_Handler);
		 this.ResumeLayout(false);
	  }
   }
}
