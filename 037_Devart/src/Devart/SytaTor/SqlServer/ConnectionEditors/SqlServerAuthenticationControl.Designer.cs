namespace Devart.SytaTor.SqlServer.ConnectionEditors {
    partial class SqlServerAuthenticationControl {
        private DevExpress.XtraEditors.LabelControl lbAuthentication;
        private DevExpress.XtraEditors.ComboBoxEdit cbAuthentication;
        private DevExpress.XtraEditors.TextEdit edDatabase;
        private DevExpress.XtraEditors.LabelControl lbDatabase;
        private DevExpress.XtraEditors.ComboBoxEdit cbUser;

        private void InitializeComponent() {
            this.lbAuthentication = new DevExpress.XtraEditors.LabelControl();
            this.cbAuthentication = new DevExpress.XtraEditors.ComboBoxEdit();
            this.edDatabase = new DevExpress.XtraEditors.TextEdit();
            this.lbDatabase = new DevExpress.XtraEditors.LabelControl();
            this.cbUser = new DevExpress.XtraEditors.ComboBoxEdit();
            this.SuspendLayout();
            this.tlpLayout.SuspendLayout();
            // 
            // tlpLayout
            // 
            this.tlpLayout.Controls.Add(this.lbAuthentication, 0, 0);
            this.tlpLayout.Controls.Add(this.cbAuthentication, 1, 0);
            this.tlpLayout.Controls.Add(this.lbUser, 0, 1);
            this.tlpLayout.Controls.Add(this.cbUser, 1, 1);
            this.tlpLayout.Controls.Add(this.lbPassword, 0, 2);
            this.tlpLayout.Controls.Add(this.edPassword, 1, 2);
            this.tlpLayout.Controls.Add(this.lbDatabase, 0, 3);
            this.tlpLayout.Controls.Add(this.edDatabase, 1, 3);
            this.tlpLayout.ColumnCount = 2;
            this.tlpLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.AutoSize));
            this.tlpLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpLayout.RowCount = 4;
            this.tlpLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            // 
            // lbAuthentication
            // 
            this.lbAuthentication.AutoSize = true;
            this.lbAuthentication.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.lbAuthentication.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lbAuthentication.Margin = new System.Windows.Forms.Padding(0, 0, 4, 8);
            this.lbAuthentication.Name = "lbAuthentication";
            this.lbAuthentication.Size = new System.Drawing.Size(27, 14);
            this.lbAuthentication.TabIndex = 1;
            this.lbAuthentication.Text = "&Authentication:";
            // 
            // cbAuthentication
            // 
            this.cbAuthentication.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.cbAuthentication.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
            this.cbAuthentication.Name = "cbAuthentication";
            this.cbAuthentication.TabIndex = 2;
            this.cbAuthentication.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
            this.cbAuthentication.SelectedIndexChanged += new System.EventHandler(this.cbAuthentication_SelectedIndexChanged);
            // 
            // lbDatabase
            // 
            this.lbDatabase.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lbDatabase.Margin = new System.Windows.Forms.Padding(0, 0, 4, 0);
            this.lbDatabase.AutoSize = true;
            this.lbDatabase.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.lbDatabase.Name = "lbDatabase";
            this.lbDatabase.Size = new System.Drawing.Size(51, 14);
            this.lbDatabase.TabIndex = 9;
            this.lbDatabase.Text = "&Database:";
            // 
            // edDatabase
            // 
            this.edDatabase.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.edDatabase.Margin = new System.Windows.Forms.Padding(0);
            this.edDatabase.Name = "edDatabase";
            this.edDatabase.Size = new System.Drawing.Size(155, 21);
            this.edDatabase.TabIndex = 10;
            this.edDatabase.Text = "";
            this.edDatabase.EditValueChanged += new System.EventHandler(this.edDatabase_EditValueChanged);
            // 
            // cbUser
            // 
            this.cbUser.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.cbUser.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
            this.cbUser.Name = "cbUser";
            this.cbUser.Properties.AutoComplete = false;
            this.cbUser.Size = new System.Drawing.Size(140, 20);
            this.cbUser.TabIndex = 3;
            // 
            // lbPassword
            // 
            this.lbPassword.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
            // 
            // edPassword
            // 
            this.edPassword.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
            // 
            // SqlServerAuthenticationControl
            // 
            this.tlpLayout.ResumeLayout(false);
            this.tlpLayout.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private void LocalizeComponent() {
            this.lbAuthentication.Text = Devart.SytaTor.SqlServer.MsSqlRes.SqlServerAuthenticationControl_lbAuthentication_Text;
            this.lbDatabase.Text = Devart.SytaTor.SqlServer.MsSqlRes.SqlServerAuthenticationControl_lbDatabase_Text;
        }

        #region EditData Param

        public void AdjustPasswordMargin() {
            
            this.lbPassword.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
        }

        #endregion
    }
}
