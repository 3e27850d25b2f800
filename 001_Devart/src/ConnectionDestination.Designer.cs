using System;
using Devart.SytaTor.Controls;

partial class ConnectionDestination
{
  /// <summary>
  /// Initializes the component.
  /// </summary>
  private void InitializeComponent()
  {
      this.cbConnection = new ConnectionComboBox();
      this.lbConnection = new DevExpress.XtraEditors.LabelControl();
      this.btNew = new DevExpress.XtraEditors.SimpleButton();
      this.btEdit = new DevExpress.XtraEditors.SimpleButton();
      this.lbServerVersion = new DevExpress.XtraEditors.LabelControl();
      ((System.ComponentModel.ISupportInitialize)(this.cbConnection.Properties)).BeginInit();
      this.SuspendLayout();
      // cbConnection
      this.cbConnection.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.cbConnection.Enabled = true;
      this.cbConnection.Location = new System.Drawing.Point(0, 17);
      this.cbConnection.Name = "cbConnection";
      this.cbConnection.Size = new System.Drawing.Size(214, 21);
      this.cbConnection.TabIndex = 2;
      this.cbConnection.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Default;
      this.cbConnection.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
      this.cbConnection.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
      this.cbConnection.EditValueChanged += new EventHandler(this.cbConnection_SelectedIndexChanged);
      // lbConnection
      this.lbConnection.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
      this.lbConnection.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.lbConnection.Location = new System.Drawing.Point(0, 0);
      this.lbConnection.Name = "lbConnection";
      this.lbConnection.TabIndex = 1;
      this.lbConnection.Text = "Connect&ion:";
      // btNew
      this.btNew.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)));
      this.btNew.Location = new System.Drawing.Point(83, 48);
      this.btNew.Name = "btNew";
      this.btNew.Size = new System.Drawing.Size(75, 23);
      this.btNew.TabIndex = 4;
      this.btNew.Click += new EventHandler(this.btNew_Click);
      this.btNew.Text = "Ne&w...";
      // btEdit
      this.btEdit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)));
      this.btEdit.Enabled = false;
      this.btEdit.Location = new System.Drawing.Point(0, 48);
      this.btEdit.Name = "btEdit";
      this.btEdit.Size = new System.Drawing.Size(75, 23);
      this.btEdit.TabIndex = 3;
      this.btEdit.Click += new EventHandler(this.btEdit_Click);
      this.btEdit.Text = "&Edit...";
      // lbServerVersion
      this.lbServerVersion.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
      this.lbServerVersion.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)));
      this.lbServerVersion.Enabled = false;
      this.lbServerVersion.Location = new System.Drawing.Point(0, 80);
      this.lbServerVersion.Name = "lbServerVersion";
      this.lbServerVersion.TabIndex = 5;
      this.lbServerVersion.Text = "Serv&er Version: not available";
      // ConnectionDestination
      this.Controls.Add(this.cbConnection);
      this.Controls.Add(this.lbConnection);
      this.Controls.Add(this.btNew);
      this.Controls.Add(this.btEdit);
      this.Controls.Add(this.lbServerVersion);
      ((System.ComponentModel.ISupportInitialize)(this.cbConnection.Properties)).EndInit();
      this.Name = "DatabaseDestinationControl";
      this.Size = new System.Drawing.Size(214, 130);
      this.ResumeLayout(false);
      this.PerformLayout();

  }

  /// <summary>
  /// Applies the localized texts to the controls.
  /// </summary>
  private void SetupControl()
  {
    this.lbConnection.Text = Devart.SytaTor.CommonRes.DestinationControl_lbConnection_Text;
    this.btNew.Text = Devart.SytaTor.CommonRes.DestinationControl_btNew_Text;
    this.btEdit.Text = Devart.SytaTor.CommonRes.DestinationControl_btEdit_Text;
    this.lbServerVersion.Text = Devart.SytaTor.CommonRes.DestinationControl_lbServerVersion_Text;
  }

  private ConnectionComboBox cbConnection;
  private DevExpress.XtraEditors.LabelControl lbConnection;
  private DevExpress.XtraEditors.SimpleButton btNew;
  private DevExpress.XtraEditors.SimpleButton btEdit;
  private DevExpress.XtraEditors.LabelControl lbServerVersion;
}
