using Devart.Shell.Common.Utils;
using Devart.Shell.Controls;
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Devart.SytaTor
{
  partial class SelectConnectionForm : SizeableDialog
  {
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }
    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.lbConnections = new DevExpress.XtraEditors.LabelControl();
      this.btnNew = new DevExpress.XtraEditors.SimpleButton();
      this.btnCancel = new DevExpress.XtraEditors.SimpleButton();
      this.btnConnect = new DevExpress.XtraEditors.SimpleButton();
      this.tlpButtonPanel = new TableLayoutPanel();
      this.tlpButtonPanel.SuspendLayout();
      this.SuspendLayout();
      // 
      // lbConnections
      // 
      this.lbConnections.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
      this.lbConnections.Margin = new Padding(0, 0, 0, 4);
      this.lbConnections.Name = "lbConnections";
      this.lbConnections.TabIndex = 0;
      this.lbConnections.Text = "C&onnections:";
      // 
      // btnNew
      // 
      this.btnNew.Anchor = AnchorStyles.Bottom;
      this.btnNew.Margin = new Padding(0, 4, 4, 0);
      this.btnNew.Name = "btnNew";
      this.btnNew.TabIndex = 6;
      this.btnNew.Size = new Size(105, 25);
      this.btnNew.Text = "&New Connection...";
      this.btnNew.Click += new System.EventHandler(this.btnNew_Click);
      // 
      // btnConnect
      // 
      this.btnConnect.Anchor = AnchorStyles.Bottom;
      this.btnConnect.DialogResult = DialogResult.OK;
      this.btnConnect.Enabled = false;
      this.btnConnect.Margin = new Padding(4, 4, 4, 0);
      this.btnConnect.Name = "btnConnect";
      this.btnConnect.TabIndex = 5;
      this.btnConnect.Size = new Size(105, 25);
      this.btnConnect.Text = "&Connect";
      // 
      // btnCancel
      // 
      this.btnCancel.Anchor = AnchorStyles.Bottom;
      this.btnCancel.DialogResult = DialogResult.Cancel;
      this.btnCancel.Margin = new Padding(4, 4, 0, 0);
      this.btnCancel.Name = "btnCancel";
      this.btnCancel.TabIndex = 7;
      this.btnCancel.Size = new Size(105, 25);
      this.btnCancel.Text = "Cancel";
      //
      // tlpButtonPanel
      //
      tlpButtonPanel.AutoSize = true;
      tlpButtonPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
      tlpButtonPanel.ColumnCount = 4;
      tlpButtonPanel.Dock = DockStyle.Fill;
      tlpButtonPanel.Margin = new Padding(0);
      tlpButtonPanel.Name = "tlpButtonPanel";
      tlpButtonPanel.RowCount = 3;
      tlpButtonPanel.Controls.Add(lbConnections, 0, 0);
      tlpButtonPanel.Controls.Add(btnNew, 0, 2);
      tlpButtonPanel.Controls.Add(btnConnect, 2, 2);
      tlpButtonPanel.Controls.Add(btnCancel, 3, 2);
      tlpButtonPanel.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
      tlpButtonPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
      tlpButtonPanel.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
      tlpButtonPanel.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
      tlpButtonPanel.RowStyles.Add(new RowStyle(SizeType.AutoSize));
      tlpButtonPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
      tlpButtonPanel.RowStyles.Add(new RowStyle(SizeType.AutoSize));
      // 
      // SelectConnectionForm
      // 
      this.AcceptButton = this.btnConnect;
      this.AutoScaleMode = AutoScaleMode.None;
      this.CancelButton = this.btnCancel;
      this.ClientSize = new Size(470, 290);
      this.Controls.Add(this.tlpButtonPanel);
      this.HelpButton = true;
      this.KeyPreview = true;
      this.MinimumSize = new Size(482, 302);
      this.Name = "SelectConnectionForm";
      this.Padding = new Padding(8);
      this.ShowIcon = false;
      this.Text = "Connect to Server";
      this.tlpButtonPanel.ResumeLayout();
      this.ResumeLayout(false);
    }

    private void InitializeStrings()
    {
      this.lbConnections.Text = ProviderRes.SelectConnectionForm_lbConnections_Text;
      this.btnNew.Text = ProviderRes.SelectConnectionForm_btnNew_Text;
      this.btnCancel.Text = ProviderRes.SelectConnectionForm_btnCancel_Text;
      this.btnConnect.Text = ProviderRes.SelectConnectionForm_btnConnect_Text;
      this.Text = ProviderRes.SelectConnectionForm_this_Text;
    }
    #endregion
    private DevExpress.XtraEditors.LabelControl lbConnections;
    private TableLayoutPanel tlpButtonPanel;
    private DevExpress.XtraEditors.SimpleButton btnNew;
    private DevExpress.XtraEditors.SimpleButton btnCancel;
    private DevExpress.XtraEditors.SimpleButton btnConnect;

  }
}
