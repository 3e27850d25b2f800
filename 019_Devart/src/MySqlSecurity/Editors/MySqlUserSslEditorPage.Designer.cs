namespace MySqlSecurity.Editors
{
	using System;
	using System.Windows.Forms;

	using DevExpress.XtraEditors;
	using Devart.SytaTor.MySql;
	using Devart.SytaTor.Security.MySql;

	using Devart.SytaTor.Security;

	partial class MySqlUserSslEditorPage
	{
		#region Designer initializers

		private System.ComponentModel.IContainer components = null;
		private DevExpress.XtraEditors.LabelControl authenticationLabel;
		private DevExpress.XtraEditors.ComboBoxEdit authenticationComboBox;
		#region Infrastructure

		private void InitializeComponent()
		{
			this.authenticationComboBox = new DevExpress.XtraEditors.ComboBoxEdit();
			this.authenticationLabel = new DevExpress.XtraEditors.LabelControl();
			this.issuerLabel = new DevExpress.XtraEditors.LabelControl();
			this.subjectLabel = new DevExpress.XtraEditors.LabelControl();
			this.cipherLabel = new DevExpress.XtraEditors.LabelControl();
			this.issuerMemo = new DevExpress.XtraEditors.MemoEdit();
			this.subjectMemo = new DevExpress.XtraEditors.MemoEdit();
			this.cipherMemo = new DevExpress.XtraEditors.MemoEdit();
			((System.ComponentModel.ISupportInitialize)(this.authenticationComboBox.Properties)).BeginInit();
			this.SuspendLayout();
			// 
			// lbAuthentication
			// 
			this.authenticationLabel.AutoSize = true;
			this.authenticationLabel.Location = new System.Drawing.Point(16, 12);
			this.authenticationLabel.Name = "lbAuthentication";
			this.authenticationLabel.Size = new System.Drawing.Size(79, 16);
			this.authenticationLabel.TabIndex = 0;
			this.authenticationLabel.Text = "&Authentication:";
			// 
			// cbAuthentication
			// 
			this.authenticationComboBox.Location = new System.Drawing.Point(104, 8);
			this.authenticationComboBox.Name = "cbAuthentication";
			this.authenticationComboBox.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.authenticationComboBox.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
			this.authenticationComboBox.Size = new System.Drawing.Size(175, 21);
			this.authenticationComboBox.TabIndex = 1;
			this.authenticationComboBox.SelectedIndexChanged += new System.EventHandler(this.authenticationComboBox_SelectedIndexChanged);
			// 
			// lbIssuer
			// 
			this.issuerLabel.AutoSize = true;
			this.issuerLabel.Location = new System.Drawing.Point(16, 44);
			this.issuerLabel.Name = "lbIssuer";
			this.issuerLabel.TabIndex = 2;
			this.issuerLabel.Text = "&Issuer:";
			// 
			// lbSubject
			// 
			this.subjectLabel.AutoSize = true;
			this.subjectLabel.Location = new System.Drawing.Point(16, 108);
			this.subjectLabel.Name = "lbSubject";
			this.subjectLabel.TabIndex = 4;
			this.subjectLabel.Text = "&Subject:";
			// 
			// lbCipher
			// 
			this.cipherLabel.AutoSize = true;
			this.cipherLabel.Location = new System.Drawing.Point(16, 172);
			this.cipherLabel.Name = "lbCipher";
			this.cipherLabel.TabIndex = 6;
			this.cipherLabel.Text = "&Cipher:";
			// 
			// edIssuer
			// 
			this.issuerMemo.Location = new System.Drawing.Point(104, 40);
			this.issuerMemo.Name = "edIssuer";
			this.issuerMemo.Size = new System.Drawing.Size(168, 52);
			this.issuerMemo.TabIndex = 3;
			this.issuerMemo.Text = "";
			this.issuerMemo.TextChanged += new System.EventHandler(this.issuerMemo_TextChanged);
			// 
			// edSubject
			// 
			this.subjectMemo.Location = new System.Drawing.Point(104, 104);
			this.subjectMemo.Name = "edSubject";
			this.subjectMemo.Size = new System.Drawing.Size(168, 52);
			this.subjectMemo.TabIndex = 5;
			this.subjectMemo.Text = "";
			this.subjectMemo.TextChanged += new System.EventHandler(this.subjectMemo_TextChanged);
			// 
			// edCipher
			// 
			this.cipherMemo.Location = new System.Drawing.Point(104, 168);
			this.cipherMemo.Name = "edCipher";
			this.cipherMemo.Size = new System.Drawing.Size(168, 52);
			this.cipherMemo.TabIndex = 7;
			this.cipherMemo.Text = "";
			this.cipherMemo.TextChanged += new System.EventHandler(this.cipherMemo_TextChanged);
			// 
			// MySqlUserSSLEditor
			// 
			this.AutoScroll = true;
			this.Controls.Add(this.authenticationComboBox);
			this.Controls.Add(this.issuerMemo);
			this.Controls.Add(this.subjectMemo);
			this.Controls.Add(this.cipherMemo);
			this.Controls.Add(this.authenticationLabel);
			this.Controls.Add(this.issuerLabel);
			this.Controls.Add(this.subjectLabel);
			this.Controls.Add(this.cipherLabel);
			this.Name = "MySqlUserSSLEditor";
			this.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.authenticationComboBox.Properties)).EndInit();
			this.PerformLayout();

		}
	
		#endregion

		#endregion

		#region Local

		private void LocalizeComponent()
		{
			this.authenticationLabel.Text = MySqlSecurityManagerRes.MySqlUserSSLEditorPage_lbAuthentication_Text;
			this.issuerLabel.Text = MySqlSecurityManagerRes.MySqlUserSSLEditorPage_lbIssuer_Text;
			this.subjectLabel.Text = MySqlSecurityManagerRes.MySqlUserSSLEditorPage_lbSubject_Text;
			this.cipherLabel.Text = MySqlSecurityManagerRes.MySqlUserSSLEditorPage_lbCipher_Text;
		}

		#endregion

		private void authenticationComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// The index maps straight onto the enum, so reordering combo items changes which mode
			// is stored.
			Authentications auth = (Authentications)Enum.ToObject(typeof(Authentications), this.authenticationComboBox.SelectedIndex);

			// While Loading, selection changes come from LoadToControlsInternal and must not write
			// back or mark the page changed.
			if(!Loading)
			{
				((MySqlUser) LocalObject).Authentication = auth;

				WasChanged = true;

				// Enabling mirrors LoadToControlsInternal: only Specified unlocks the three memos
				// and their labels.
				if(auth != Authentications.Specified)
				{
					this.cipherMemo.Enabled = 
						this.subjectMemo.Enabled = 
						this.issuerMemo.Enabled = 
						this.subjectLabel.Enabled = 
						this.cipherLabel.Enabled = 
						this.issuerLabel.Enabled = false;
				}
				else
				{
					this.cipherMemo.Enabled = 
						this.subjectMemo.Enabled = 
						this.issuerMemo.Enabled = 
						this.subjectLabel.Enabled = 
						this.cipherLabel.Enabled = 
						this.issuerLabel.Enabled = true;
				}
			}
		}

		/// <summary>
		/// Each keystroke copies the text into the user object; the Loading guard keeps
		/// programmatic fills from counting as edits.
		/// </summary>
		private void issuerMemo_TextChanged(object sender, System.EventArgs e)
		{
			if(!Loading)
			{
				((MySqlUser)LocalObject).X509Issuer = issuerMemo.Text;
				WasChanged = true;
			}
		}

		private void subjectMemo_TextChanged(object sender, System.EventArgs e)
		{
			if(!Loading)
			{
				((MySqlUser)LocalObject).X509Subject = subjectMemo.Text;
				WasChanged = true;
			}
		}

		private void cipherMemo_TextChanged(object sender, System.EventArgs e)
		{
			if(!Loading)
			{
				((MySqlUser)LocalObject).SslCipher = cipherMemo.Text;
				WasChanged = true;
			}
		}

		protected DevExpress.XtraEditors.LabelControl issuerLabel;
		protected DevExpress.XtraEditors.MemoEdit issuerMemo;
		protected DevExpress.XtraEditors.LabelControl subjectLabel;
        protected DevExpress.XtraEditors.MemoEdit subjectMemo;
		protected DevExpress.XtraEditors.LabelControl cipherLabel;
        protected DevExpress.XtraEditors.MemoEdit cipherMemo;
	}
}
