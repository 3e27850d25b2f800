using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace Devart.SytaTor
{
    partial class AuthenticationControl
    {
        private System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.tlpLayout = new TableLayoutPanel();
            this.edPassword = new TextEdit();
            this.edUser = new TextEdit();
            this.lbPassword = new LabelControl();
            this.lbUser = new LabelControl();
            this.lbCaption = new LabelControl();
            this.tlpLayout.SuspendLayout();
            this.SuspendLayout();
            // 
            // tlpLayout
            // 
            this.tlpLayout.AutoSize = true;
            this.tlpLayout.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tlpLayout.Dock = DockStyle.Top;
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
            this.lbCaption.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                        | AnchorStyles.Right)));
            this.lbCaption.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
            this.lbCaption.Margin = new Padding(0, 0, 0, 8);
            this.lbCaption.LineVisible = true;
            this.lbCaption.Name = "lbCaption";
            this.lbCaption.Visible = false;
            this.lbCaption.TabIndex = 1;
            // 
            // edPassword
            // 
            this.edPassword.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                        | AnchorStyles.Right)));
            this.edPassword.Margin = new Padding(0);
            this.edPassword.Name = "edPassword";
            this.edPassword.Size = new System.Drawing.Size(140, 20);
            this.edPassword.TabIndex = 5;
            this.edPassword.Properties.UseSystemPasswordChar = true;
            // 
            // edUser
            // 
            this.edUser.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                        | AnchorStyles.Right)));
            this.edUser.Margin = new Padding(0, 0, 0, 8);
            this.edUser.Name = "edUser";
            this.edUser.Size = new System.Drawing.Size(140, 20);
            this.edUser.TabIndex = 3;
            // 
            // lbPassword
            // 
            this.lbPassword.Anchor = ((AnchorStyles)(AnchorStyles.Left));
            this.lbPassword.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
            this.lbPassword.Margin = new Padding(4, 0, 4, 0);
            this.lbPassword.Name = "lbPassword";
            this.lbPassword.Size = new System.Drawing.Size(56, 13);
            this.lbPassword.TabIndex = 4;
            //
            // lbUser
            //
            this.lbUser.Anchor = ((AnchorStyles)(AnchorStyles.Left));
            this.lbUser.Margin = new Padding(4, 0, 4, 8);
            this.lbUser.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
            this.lbUser.Name = "lbUser";
            this.lbUser.Size = new System.Drawing.Size(32, 13);
            this.lbUser.TabIndex = 2;
            // 
            // AuthenticationControl
            // 
            this.Controls.Add(this.tlpLayout);
            this.AutoSize = true;
            base.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.Name = "AuthenticationControl";
            this.Size = new System.Drawing.Size(226, 88);
            this.tlpLayout.ResumeLayout(false);
            this.tlpLayout.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        protected System.Windows.Forms.TableLayoutPanel tlpLayout;
        protected DevExpress.XtraEditors.LabelControl lbCaption;
        protected DevExpress.XtraEditors.LabelControl lbUser;
        protected DevExpress.XtraEditors.LabelControl lbPassword;
        protected DevExpress.XtraEditors.TextEdit edUser;
        protected DevExpress.XtraEditors.TextEdit edPassword;
    }
}
