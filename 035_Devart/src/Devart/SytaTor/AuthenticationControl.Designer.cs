using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.Utils;
using Devart.Shell.Controls;
using Devart.Shell.Utils;

namespace Devart.SytaTor
{
  partial class AuthenticationControl
  {
    private System.ComponentModel.IContainer components = null;
  
    [MethodImpl(MethodImplOptions.NoInlining)]protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]private void InitializeComponent()
    {
      this.tlpLayout = new System.Windows.Forms.TableLayoutPanel();
      this.edPassword = new DevExpress.XtraEditors.TextEdit();
      this.edUser = new DevExpress.XtraEditors.TextEdit();
      this.lbPassword = new DevExpress.XtraEditors.LabelControl();
      this.lbUser = new DevExpress.XtraEditors.LabelControl();
      this.lbCaption = new DevExpress.XtraEditors.LabelControl();
      this.tlpLayout.SuspendLayout();
      this.SuspendLayout();
      // 
      // tlpLayout
      // 
      this.tlpLayout.AutoSize = true;
      this.tlpLayout.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.tlpLayout.Dock = System.Windows.Forms.DockStyle.Top;
      this.tlpLayout.Name = "tlpLayout";
      this.tlpLayout.Controls.Add(this.lbCaption, 0, 0);
      this.tlpLayout.SetColumnSpan(this.lbCaption, 2);
      this.tlpLayout.Controls.Add(this.lbUser, 0, 1);
      this.tlpLayout.Controls.Add(this.edUser, 1, 1);
      this.tlpLayout.Controls.Add(this.lbPassword, 0, 2);
      this.tlpLayout.Controls.Add(this.edPassword, 1, 2);
      this.tlpLayout.ColumnCount = 2;
      this.tlpLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.AutoSize));
      this.tlpLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.tlpLayout.RowCount = 3;
      this.tlpLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tlpLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tlpLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
      // 
      // lbCaption
      // 
      this.lbCaption.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
      this.lbCaption.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
      this.lbCaption.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
      this.lbCaption.Name = "lbCaption";
      this.lbCaption.Visible = false;
      this.lbCaption.LineVisible = true;
      this.lbCaption.TabIndex = 1;
      // 
      // edPassword
      // 
      this.edPassword.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
      this.edPassword.Margin = new System.Windows.Forms.Padding(0, 0, 0, 0);
      this.edPassword.Name = "edPassword";
      this.edPassword.Properties.UseSystemPasswordChar = true;
      this.edPassword.Size = new System.Drawing.Size(140, 20);
      this.edPassword.TabIndex = 5;
      // 
      // edUser
      // 
      this.edUser.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
      this.edUser.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
      this.edUser.Name = "edUser";
      this.edUser.Size = new System.Drawing.Size(140, 20);
      this.edUser.TabIndex = 3;
      // 
      // lbPassword
      // 
      this.lbPassword.Anchor = System.Windows.Forms.AnchorStyles.Left;
      this.lbPassword.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
      this.lbPassword.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
      this.lbPassword.Name = "lbPassword";
      this.lbPassword.Size = new System.Drawing.Size(56, 13);
      this.lbPassword.TabIndex = 4;
      // 
      // lbUser
      // 
      this.lbUser.Anchor = System.Windows.Forms.AnchorStyles.Left;
      this.lbUser.Margin = new System.Windows.Forms.Padding(4, 0, 4, 8);
      this.lbUser.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
      this.lbUser.Name = "lbUser";
      this.lbUser.Size = new System.Drawing.Size(32, 13);
      this.lbUser.TabIndex = 2;
      // 
      // AuthenticationControl
      // 
      this.Controls.Add(this.tlpLayout);
      this.AutoSize = true;
      this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
      this.Name = "AuthenticationControl";
      this.Size = new System.Drawing.Size(226, 88);
      this.tlpLayout.ResumeLayout(false);
      this.tlpLayout.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    protected System.Windows.Forms.TableLayoutPanel tlpLayout;
    protected LabelControl lbCaption;
    protected LabelControl lbUser;
    protected LabelControl lbPassword;
    protected TextEdit edUser;
    protected TextEdit edPassword;
  }
}
