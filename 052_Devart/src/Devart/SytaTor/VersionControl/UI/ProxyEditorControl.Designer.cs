using DevExpress.Utils;
using DevExpress.XtraEditors.Mask;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Devart.Windows.Forms.XtraEditors;

namespace Devart.SytaTor.VersionControl.UI
{
  partial class ProxyEditorControl
  {
    private System.ComponentModel.IContainer components = null;

    private TableLayoutPanel tlpProxy;
    private DevExpress.XtraEditors.LabelControl lbAddress;
    private DevExpress.XtraEditors.LabelControl lbUser;
    private DevExpress.XtraEditors.LabelControl lbPassword;
    private DevExpress.XtraEditors.TextEdit edAddress;
    private DevExpress.XtraEditors.TextEdit edUserName;
    private DPasswordEdit edPassword;
    private DevExpress.XtraEditors.TextEdit edPort;
    private DevExpress.XtraEditors.LabelControl lbPort;

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Component Designer generated code
    private void InitializeComponent()
    {
      tlpProxy = new TableLayoutPanel();
      lbAddress = new DevExpress.XtraEditors.LabelControl();
      lbUser = new DevExpress.XtraEditors.LabelControl();
      lbPassword = new DevExpress.XtraEditors.LabelControl();
      edAddress = new DevExpress.XtraEditors.TextEdit();
      edUserName = new DevExpress.XtraEditors.TextEdit();
      edPassword = new Devart.Windows.Forms.XtraEditors.DPasswordEdit();
      lbPort = new DevExpress.XtraEditors.LabelControl();
      edPort = new DevExpress.XtraEditors.TextEdit();
      tlpProxy.SuspendLayout();
      edAddress.Properties.BeginInit();
      edUserName.Properties.BeginInit();
      edPassword.Properties.BeginInit();
      edPort.Properties.BeginInit();
      SuspendLayout();
      tlpProxy.AutoSize = true;
      tlpProxy.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      tlpProxy.ColumnCount = 4;
      tlpProxy.ColumnStyles.Add(new ColumnStyle());
      tlpProxy.ColumnStyles.Add(new ColumnStyle(System.Windows.Forms.SizeType.Percent, 66.03773F));
      tlpProxy.ColumnStyles.Add(new ColumnStyle());
      tlpProxy.ColumnStyles.Add(new ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.96227F));
      tlpProxy.Controls.Add(edPort, 3, 0);
      tlpProxy.Controls.Add(lbAddress, 0, 0);
      tlpProxy.Controls.Add(lbPort, 2, 0);
      tlpProxy.Controls.Add(lbUser, 0, 1);
      tlpProxy.Controls.Add(lbPassword, 0, 2);
      tlpProxy.Controls.Add(edAddress, 1, 0);
      tlpProxy.Controls.Add(edUserName, 1, 1);
      tlpProxy.Controls.Add(edPassword, 1, 2);
      tlpProxy.Dock = System.Windows.Forms.DockStyle.Fill;
      tlpProxy.Location = new System.Drawing.Point(0, 0);
      tlpProxy.Name = "tlpProxy";
      tlpProxy.RowCount = 3;
      tlpProxy.RowStyles.Add(new RowStyle());
      tlpProxy.RowStyles.Add(new RowStyle());
      tlpProxy.RowStyles.Add(new RowStyle());
      tlpProxy.Size = new System.Drawing.Size(508, 84);
      tlpProxy.TabIndex = 0;
      lbAddress.Dock = System.Windows.Forms.DockStyle.Fill;
      lbAddress.Location = new System.Drawing.Point(8, 8);
      lbAddress.Margin = new System.Windows.Forms.Padding(8, 8, 0, 0);
      lbAddress.Name = "lbAddress";
      lbAddress.Size = new System.Drawing.Size(50, 20);
      lbAddress.TabIndex = 0;
      lbAddress.Text = "Address:";
      lbUser.Dock = System.Windows.Forms.DockStyle.Fill;
      lbUser.Location = new System.Drawing.Point(8, 36);
      lbUser.Margin = new System.Windows.Forms.Padding(8, 8, 0, 0);
      lbUser.Name = "lbUser";
      lbUser.Size = new System.Drawing.Size(50, 20);
      lbUser.TabIndex = 0;
      lbUser.Text = "User:";
      lbPassword.Dock = System.Windows.Forms.DockStyle.Fill;
      lbPassword.Location = new System.Drawing.Point(8, 64);
      lbPassword.Margin = new System.Windows.Forms.Padding(8, 8, 0, 0);
      lbPassword.Name = "lbPassword";
      lbPassword.Size = new System.Drawing.Size(50, 20);
      lbPassword.TabIndex = 0;
      lbPassword.Text = "Password:";
      edAddress.Dock = System.Windows.Forms.DockStyle.Fill;
      edAddress.Location = new System.Drawing.Point(62, 8);
      edAddress.Margin = new System.Windows.Forms.Padding(4, 8, 0, 0);
      edAddress.Name = "edAddress";
      edAddress.Size = new System.Drawing.Size(272, 20);
      edAddress.TabIndex = 0;
      tlpProxy.SetColumnSpan(edUserName, 3);
      edUserName.Dock = System.Windows.Forms.DockStyle.Fill;
      edUserName.Location = new System.Drawing.Point(62, 36);
      edUserName.Margin = new System.Windows.Forms.Padding(4, 8, 0, 0);
      edUserName.Name = "edUserName";
      edUserName.Size = new System.Drawing.Size(446, 20);
      edUserName.TabIndex = 0;
      tlpProxy.SetColumnSpan(edPassword, 3);
      edPassword.Dock = System.Windows.Forms.DockStyle.Fill;
      edPassword.Location = new System.Drawing.Point(62, 64);
      edPassword.Margin = new System.Windows.Forms.Padding(4, 8, 0, 0);
      edPassword.Name = "edPassword";
      edPassword.EditValue = null;      
      edPassword.Size = new System.Drawing.Size(446, 20);
      edPassword.TabIndex = 0;
      lbPort.Dock = System.Windows.Forms.DockStyle.Fill;
      lbPort.Location = new System.Drawing.Point(342, 8);
      lbPort.Margin = new System.Windows.Forms.Padding(8, 8, 0, 0);
      lbPort.Name = "lbPort";
      lbPort.Size = new System.Drawing.Size(24, 20);
      lbPort.TabIndex = 1;
      lbPort.Text = "Port:";
      edPort.Dock = System.Windows.Forms.DockStyle.Fill;
      edPort.Location = new System.Drawing.Point(370, 8);
      edPort.Margin = new System.Windows.Forms.Padding(4, 8, 0, 0);
      edPort.Name = "edPort";
      edPort.Size = new System.Drawing.Size(138, 20);
      edPort.TabIndex = 2;
      edPort.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.RegEx;
      edPort.Properties.Mask.EditMask = @"[0-9]{0,5}";
      AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      AutoSize = true;
      AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      Controls.Add(tlpProxy);
      Margin = new System.Windows.Forms.Padding(4, 4, 0, 0);
      Name = "ProxyEditorControl";
      Size = new System.Drawing.Size(508, 84);
      tlpProxy.ResumeLayout(false);
      tlpProxy.PerformLayout();
      edAddress.Properties.EndInit();
      edUserName.Properties.EndInit();
      edPassword.Properties.EndInit();
      edPort.Properties.EndInit();
      ResumeLayout(false);
      PerformLayout();
    }

    #endregion

    private void InitializeResources()
    {
      lbAddress.Text = Devart.SytaTor.VersionControlRes.ProxyEditorControl_lbAddress_Text;
      lbUser.Text = Devart.SytaTor.VersionControlRes.ProxyEditorControl_lbUser_Text;
      lbPassword.Text = Devart.SytaTor.VersionControlRes.ProxyEditorControl_lbPassword_Text;
      lbPort.Text = Devart.SytaTor.VersionControlRes.ProxyEditorControl_lbPort_Text;
    }
  }
}
