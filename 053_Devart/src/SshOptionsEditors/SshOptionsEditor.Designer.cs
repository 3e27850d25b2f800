#region Using directives

using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using Devart.SytaTor;
using Devart.Shell;
using Devart.Shell.Controls;
using Devart.Shell.Common;
using AuthenticationOptions = Devart.SytaTor.VersionControl.SshInfoViewModel;

#endregion

namespace SshOptionsEditors {
	internal class SshOptionsEditor : UserControl {
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		private TableLayoutPanel tlpMain;
		private Devart.Shell.Controls.CheckGroupControl chgbPassword;
		private TableLayoutPanel tlpPassword;
		private DevExpress.XtraEditors.TextEdit edPassword;
		private DevExpress.XtraEditors.LabelControl lbPassword;
		private Devart.Shell.Controls.CheckGroupControl chgbKey;
		private TableLayoutPanel tlpKey;
		private DevExpress.XtraEditors.TextEdit edPassphrase;
		private DevExpress.XtraEditors.LabelControl lbKey;
		private DevExpress.XtraEditors.LabelControl lbPassphrase;
		private DevExpress.XtraEditors.ButtonEdit edKeyFile;
		private DevExpress.XtraEditors.CheckEdit chkSavePassword;
		private DevExpress.XtraEditors.CheckEdit chkSavePassphrase;

		public SshOptionsEditor() {
			InitializeComponent();
			ApplyLocalization();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing && (components != null) ) {
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.tlpMain = new TableLayoutPanel();
			this.chgbPassword = new Devart.Shell.Controls.CheckGroupControl();
			this.tlpPassword = new TableLayoutPanel();
			this.edPassword = new DevExpress.XtraEditors.TextEdit();
			this.lbPassword = new DevExpress.XtraEditors.LabelControl();
			this.chkSavePassword = new DevExpress.XtraEditors.CheckEdit();
			this.chgbKey = new Devart.Shell.Controls.CheckGroupControl();
			this.tlpKey = new TableLayoutPanel();
			this.chkSavePassphrase = new DevExpress.XtraEditors.CheckEdit();
			this.edPassphrase = new DevExpress.XtraEditors.TextEdit();
			this.lbKey = new DevExpress.XtraEditors.LabelControl();
			this.lbPassphrase = new DevExpress.XtraEditors.LabelControl();
			this.edKeyFile = new DevExpress.XtraEditors.ButtonEdit();
			this.tlpMain.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.chgbPassword)).BeginInit();
			this.chgbPassword.SuspendLayout();
			this.tlpPassword.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.edPassword.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.edPassword)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkSavePassword.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkSavePassword)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chgbKey)).BeginInit();
			this.chgbKey.SuspendLayout();
			this.tlpKey.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.chkSavePassphrase.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkSavePassphrase)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.edPassphrase.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.edPassphrase)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.edKeyFile.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.edKeyFile)).BeginInit();
			this.SuspendLayout();
			// 
			// tlpMain
			// 
			this.tlpMain.AutoSize = true;
			this.tlpMain.ColumnCount = 2;
			this.tlpMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.tlpMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.tlpMain.Controls.Add(this.chgbPassword, 0, 1);
			this.tlpMain.Controls.Add(this.chgbKey, 1, 1);
			this.tlpMain.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tlpMain.Location = new System.Drawing.Point(0, 0);
			this.tlpMain.Name = "tlpMain";
			this.tlpMain.RowCount = 2;
			this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpMain.Size = new System.Drawing.Size(338, 114);
			this.tlpMain.TabIndex = 1;
			// 
			// chgbPassword
			// 
			this.chgbPassword.AutoSize = true;
			this.chgbPassword.Checked = false;
			this.chgbPassword.CheckEditEnabled = true;
			this.chgbPassword.CheckStyle = ((DevExpress.XtraEditors.Controls.CheckStyles)(-1));
			this.chgbPassword.Controls.Add(this.tlpPassword);
			this.chgbPassword.Dock = System.Windows.Forms.DockStyle.Fill;
			this.chgbPassword.Location = new System.Drawing.Point(0, 0);
			this.chgbPassword.Margin = new System.Windows.Forms.Padding(0);
			this.chgbPassword.Name = "chgbPassword";
			this.chgbPassword.Size = new System.Drawing.Size(169, 114);
			this.chgbPassword.TabIndex = 3;
			this.chgbPassword.Text = "Pas&sword";
			// 
			// tlpPassword
			// 
			this.tlpPassword.AutoSize = true;
			this.tlpPassword.ColumnCount = 2;
			this.tlpPassword.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tlpPassword.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tlpPassword.Controls.Add(this.edPassword, 1, 0);
			this.tlpPassword.Controls.Add(this.lbPassword, 0, 0);
			this.tlpPassword.Controls.Add(this.chkSavePassword, 0, 1);
			this.tlpPassword.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tlpPassword.Location = new System.Drawing.Point(2, 21);
			this.tlpPassword.Margin = new System.Windows.Forms.Padding(0);
			this.tlpPassword.Name = "tlpPassword";
			this.tlpPassword.RowCount = 2;
			this.tlpPassword.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpPassword.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpPassword.Size = new System.Drawing.Size(165, 91);
			this.tlpPassword.TabIndex = 3;
			// 
			// edPassword
			// 
			this.edPassword.Dock = System.Windows.Forms.DockStyle.Top;
			this.edPassword.Location = new System.Drawing.Point(62, 8);
			this.edPassword.Margin = new System.Windows.Forms.Padding(4, 8, 8, 0);
			this.edPassword.Name = "edPassword";
			this.edPassword.Properties.UseSystemPasswordChar = true;
			this.edPassword.Size = new System.Drawing.Size(95, 20);
			this.edPassword.TabIndex = 8;
			// 
			// lbPassword
			// 
			this.lbPassword.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
			this.lbPassword.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lbPassword.Location = new System.Drawing.Point(8, 8);
			this.lbPassword.Margin = new System.Windows.Forms.Padding(8, 8, 0, 0);
			this.lbPassword.Name = "lbPassword";
			this.lbPassword.Size = new System.Drawing.Size(50, 20);
			this.lbPassword.TabIndex = 6;
			this.lbPassword.Text = "&Password:";
			// 
			// chkSavePassword
			// 
			this.tlpPassword.SetColumnSpan(this.chkSavePassword, 2);
			this.chkSavePassword.Location = new System.Drawing.Point(8, 36);
			this.chkSavePassword.Margin = new System.Windows.Forms.Padding(8, 8, 0, 0);
			this.chkSavePassword.Name = "chkSavePassword";
			this.chkSavePassword.Properties.AutoWidth = true;
			this.chkSavePassword.Properties.Caption = "&Allow saving password";
			this.chkSavePassword.Size = new System.Drawing.Size(130, 19);
			this.chkSavePassword.TabIndex = 10;
			this.chkSavePassword.Visible = false;
			// 
			// chgbKey
			// 
			this.chgbKey.AutoSize = true;
			this.chgbKey.Checked = false;
			this.chgbKey.CheckEditEnabled = true;
			this.chgbKey.CheckStyle = ((DevExpress.XtraEditors.Controls.CheckStyles)(-1));
			this.chgbKey.Controls.Add(this.tlpKey);
			this.chgbKey.Dock = System.Windows.Forms.DockStyle.Fill;
			this.chgbKey.Location = new System.Drawing.Point(177, 0);
			this.chgbKey.Margin = new System.Windows.Forms.Padding(8, 0, 0, 0);
			this.chgbKey.Name = "chgbKey";
			this.chgbKey.Size = new System.Drawing.Size(161, 114);
			this.chgbKey.TabIndex = 2;
			this.chgbKey.Text = "&Key";
			// 
			// tlpKey
			// 
			this.tlpKey.AutoSize = true;
			this.tlpKey.ColumnCount = 2;
			this.tlpKey.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tlpKey.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tlpKey.Controls.Add(this.chkSavePassphrase, 0, 2);
			this.tlpKey.Controls.Add(this.edPassphrase, 1, 1);
			this.tlpKey.Controls.Add(this.lbKey, 0, 0);
			this.tlpKey.Controls.Add(this.lbPassphrase, 0, 1);
			this.tlpKey.Controls.Add(this.edKeyFile, 1, 0);
			this.tlpKey.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tlpKey.Location = new System.Drawing.Point(2, 21);
			this.tlpKey.Name = "tlpKey";
			this.tlpKey.RowCount = 3;
			this.tlpKey.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpKey.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpKey.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpKey.Size = new System.Drawing.Size(157, 91);
			this.tlpKey.TabIndex = 3;
			// 
			// chkSavePassphrase
			// 
			this.tlpKey.SetColumnSpan(this.chkSavePassphrase, 2);
			this.chkSavePassphrase.Location = new System.Drawing.Point(8, 64);
			this.chkSavePassphrase.Margin = new System.Windows.Forms.Padding(8, 0, 8, 8);
			this.chkSavePassphrase.Name = "chkSavePassphrase";
			this.chkSavePassphrase.Properties.AutoWidth = true;
			this.chkSavePassphrase.Properties.Caption = "&Allow saving passphrase";
			this.chkSavePassphrase.Size = new System.Drawing.Size(139, 19);
			this.chkSavePassphrase.TabIndex = 12;
			this.chkSavePassphrase.Visible = false;
			// 
			// edPassphrase
			// 
			this.edPassphrase.Dock = System.Windows.Forms.DockStyle.Top;
			this.edPassphrase.Location = new System.Drawing.Point(71, 36);
			this.edPassphrase.Margin = new System.Windows.Forms.Padding(4, 8, 8, 8);
			this.edPassphrase.Name = "edPassphrase";
			this.edPassphrase.Properties.UseSystemPasswordChar = true;
			this.edPassphrase.Size = new System.Drawing.Size(78, 20);
			this.edPassphrase.TabIndex = 8;
			// 
			// lbKey
			// 
			this.lbKey.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
			this.lbKey.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lbKey.Location = new System.Drawing.Point(8, 8);
			this.lbKey.Margin = new System.Windows.Forms.Padding(8, 8, 0, 0);
			this.lbKey.Name = "lbKey";
			this.lbKey.Size = new System.Drawing.Size(59, 20);
			this.lbKey.TabIndex = 3;
			this.lbKey.Text = "Ke&y file:";
			// 
			// lbPassphrase
			// 
			this.lbPassphrase.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
			this.lbPassphrase.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lbPassphrase.Location = new System.Drawing.Point(8, 36);
			this.lbPassphrase.Margin = new System.Windows.Forms.Padding(8, 8, 0, 8);
			this.lbPassphrase.Name = "lbPassphrase";
			this.lbPassphrase.Size = new System.Drawing.Size(59, 20);
			this.lbPassphrase.TabIndex = 6;
			this.lbPassphrase.Text = "Passp&hrase:";
			// 
			// edKeyFile
			// 
			this.edKeyFile.Dock = System.Windows.Forms.DockStyle.Fill;
			this.edKeyFile.Location = new System.Drawing.Point(71, 8);
			this.edKeyFile.Margin = new System.Windows.Forms.Padding(4, 8, 8, 0);
			this.edKeyFile.Name = "edKeyFile";
			this.edKeyFile.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
			this.edKeyFile.Size = new System.Drawing.Size(78, 20);
			this.edKeyFile.TabIndex = 4;
			this.edKeyFile.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.edKeyFile_ButtonClick);
			// 
			// SshOptionsEditor
			// 
			this.AutoSize = true;
			this.Controls.Add(this.tlpMain);
			this.Name = "SshOptionsEditor";
			this.Size = new System.Drawing.Size(338, 114);
			this.tlpMain.ResumeLayout(false);
			this.tlpMain.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.chgbPassword)).EndInit();
			this.chgbPassword.ResumeLayout(false);
			this.chgbPassword.PerformLayout();
			this.tlpPassword.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.edPassword.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.edPassword)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkSavePassword.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkSavePassword)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chgbKey)).EndInit();
			this.chgbKey.ResumeLayout(false);
			this.chgbKey.PerformLayout();
			this.tlpKey.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.chkSavePassphrase.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkSavePassphrase)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.edPassphrase.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.edPassphrase)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.edKeyFile.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.edKeyFile)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		
		public void BindOptions(AuthenticationOptions options) {
			BindingHelper.Bind(edPassword, e => e.Text, options, m => m.Password);
			BindingHelper.Bind(chkSavePassword, e => e.Checked, options, m => m.SavePassword);
			
			BindingHelper.Bind(edKeyFile, e => e.Text, options, m => m.KeyFile);
			BindingHelper.Bind(edPassphrase, e => e.Text, options, m => m.Passphrase);
			BindingHelper.Bind(chkSavePassphrase, e => e.Checked, options, m => m.SavePassphrase);
			
			BindingHelper.Bind(chgbPassword.CheckEdit, e => e.Checked, options, m => m.PasswordChecked);
			BindingHelper.Bind(chgbKey.CheckEdit, e => e.Checked, options, m => m.KeyChecked);
		}
		#endregion
		
		private void edKeyFile_ButtonClick(object sender, ButtonPressedEventArgs e) {
			using (OpenFileDialog dialog = new OpenFileDialog()) {
				dialog.CheckFileExists = true;
				dialog.Title = "Select private key file";
				dialog.Filter = GlossaryRes.AnyFileFilter;
				if (dialog.ShowDialog() == DialogResult.OK) {
					edKeyFile.Text = dialog.FileName;
				}
			}
		}

		private void ApplyLocalization() {
			chgbPassword.Text = VersionControlRes.SshOptionsEditor_chgbPassword_Text;
			lbPassword.Text = VersionControlRes.SshOptionsEditor_lbPassword_Text;
			chgbKey.Text = VersionControlRes.SshOptionsEditor_chgbKey_Text;
			lbKey.Text = VersionControlRes.SshOptionsEditor_lbKey_Text;
			lbPassphrase.Text = VersionControlRes.SshOptionsEditor_lbPassphrase_Text;
			chkSavePassword.Properties.Caption = VersionControlRes.SshOptionsEditor_chkSavePassword_Properties_Caption;
			chkSavePassphrase.Properties.Caption = VersionControlRes.SshOptionsEditor_chkSavePassphrase_Properties_Caption;
		}

	}
}
