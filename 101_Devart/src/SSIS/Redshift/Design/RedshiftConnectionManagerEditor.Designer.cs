using System;
using System.Drawing;
using System.Windows.Forms;

namespace Devart.SSIS.Redshift.Design
{
	internal partial class RedshiftConnectionManagerEditor
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null)) components.Dispose();
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.tbcMain = new System.Windows.Forms.TabControl();
			this.tpGeneral = new System.Windows.Forms.TabPage();
			this.cbSchema = new System.Windows.Forms.ComboBox();
			this.lbSchema = new System.Windows.Forms.Label();
			this.numUpDnPort = new System.Windows.Forms.NumericUpDown();
			this.lbPort = new System.Windows.Forms.Label();
			this.tbServer = new System.Windows.Forms.TextBox();
			this.btLicenseInfo = new System.Windows.Forms.Button();
			this.cbSavePassword = new System.Windows.Forms.CheckBox();
			this.cbDatabase = new System.Windows.Forms.ComboBox();
			this.lbDatabase = new System.Windows.Forms.Label();
			this.lbServer = new System.Windows.Forms.Label();
			this.lbPassword = new System.Windows.Forms.Label();
			this.bnTestConnection = new System.Windows.Forms.Button();
			this.lbUserName = new System.Windows.Forms.Label();
			this.tbPassword = new System.Windows.Forms.TextBox();
			this.tbUserName = new System.Windows.Forms.TextBox();
			this.tbAmazonWebServices = new System.Windows.Forms.TabPage();
			this.tbS3Bucket = new System.Windows.Forms.TextBox();
			this.lbS3Bucket = new System.Windows.Forms.Label();
			this.tbAWSSecurityToken = new System.Windows.Forms.TextBox();
			this.lbAWSSecurityToken = new System.Windows.Forms.Label();
			this.cbS3BucketRegion = new System.Windows.Forms.ComboBox();
			this.tbAWSSecretKey = new System.Windows.Forms.TextBox();
			this.lbS3BucketRegion = new System.Windows.Forms.Label();
			this.lbAWSSecretKey = new System.Windows.Forms.Label();
			this.lbAWSAccessKeyID = new System.Windows.Forms.Label();
			this.tbAWSAccessKeyID = new System.Windows.Forms.TextBox();
			this.tpAdvanced = new System.Windows.Forms.TabPage();
			this.pGridConnString = new System.Windows.Forms.PropertyGrid();
			this.pnBottom = new System.Windows.Forms.Panel();
			this.bnHelp = new System.Windows.Forms.Button();
			this.btOk = new System.Windows.Forms.Button();
			this.btCancel = new System.Windows.Forms.Button();
			this.pnMain = new System.Windows.Forms.Panel();
			this.tbcMain.SuspendLayout();
			this.tpGeneral.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numUpDnPort)).BeginInit();
			this.tbAmazonWebServices.SuspendLayout();
			this.tpAdvanced.SuspendLayout();
			this.pnBottom.SuspendLayout();
			this.pnMain.SuspendLayout();
			this.SuspendLayout();
			// 
			// tbcMain
			// 
			this.tbcMain.Controls.Add(this.tpGeneral);
			this.tbcMain.Controls.Add(this.tbAmazonWebServices);
			this.tbcMain.Controls.Add(this.tpAdvanced);
			this.tbcMain.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tbcMain.Location = new System.Drawing.Point(0, 0);
			this.tbcMain.Name = "tbcMain";
			this.tbcMain.SelectedIndex = 0;
			this.tbcMain.Size = new System.Drawing.Size(344, 416);
			this.tbcMain.TabIndex = 0;
			// 
			// tpGeneral
			// 
			this.tpGeneral.Controls.Add(this.cbSchema);
			this.tpGeneral.Controls.Add(this.lbSchema);
			this.tpGeneral.Controls.Add(this.numUpDnPort);
			this.tpGeneral.Controls.Add(this.lbPort);
			this.tpGeneral.Controls.Add(this.tbServer);
			this.tpGeneral.Controls.Add(this.btLicenseInfo);
			this.tpGeneral.Controls.Add(this.cbSavePassword);
			this.tpGeneral.Controls.Add(this.cbDatabase);
			this.tpGeneral.Controls.Add(this.lbDatabase);
			this.tpGeneral.Controls.Add(this.lbServer);
			this.tpGeneral.Controls.Add(this.lbPassword);
			this.tpGeneral.Controls.Add(this.bnTestConnection);
			this.tpGeneral.Controls.Add(this.lbUserName);
			this.tpGeneral.Controls.Add(this.tbPassword);
			this.tpGeneral.Controls.Add(this.tbUserName);
			this.tpGeneral.Location = new System.Drawing.Point(4, 22);
			this.tpGeneral.Name = "tpGeneral";
			this.tpGeneral.Padding = new System.Windows.Forms.Padding(3);
			this.tpGeneral.Size = new System.Drawing.Size(336, 390);
			this.tpGeneral.TabIndex = 0;
			this.tpGeneral.Text = "General";
			this.tpGeneral.UseVisualStyleBackColor = true;
			this.tpGeneral.Enter += new System.EventHandler(this.tpGeneral_Enter);
			// 
			// cbSchema
			// 
			this.cbSchema.FormattingEnabled = true;
			this.cbSchema.Location = new System.Drawing.Point(16, 313);
			this.cbSchema.Name = "cbSchema";
			this.cbSchema.Size = new System.Drawing.Size(307, 21);
			this.cbSchema.TabIndex = 21;
			this.cbSchema.DropDown += new System.EventHandler(this.cbSchema_DropDown);
			this.cbSchema.TextChanged += new System.EventHandler(this.cbSchema_TextChanged);
			// 
			// lbSchema
			// 
			this.lbSchema.AutoSize = true;
			this.lbSchema.Location = new System.Drawing.Point(13, 293);
			this.lbSchema.Name = "lbSchema";
			this.lbSchema.Size = new System.Drawing.Size(46, 13);
			this.lbSchema.TabIndex = 20;
			this.lbSchema.Text = "S&chema";
			// 
			// numUpDnPort
			// 
			this.numUpDnPort.Location = new System.Drawing.Point(16, 79);
			this.numUpDnPort.Maximum = new decimal(new int[] {65535,0,0,0});
			this.numUpDnPort.Name = "numUpDnPort";
			this.numUpDnPort.Size = new System.Drawing.Size(307, 20);
			this.numUpDnPort.TabIndex = 19;
			this.numUpDnPort.Value = new decimal(new int[] {5432,0,0,0});
			this.numUpDnPort.ValueChanged += new System.EventHandler(this.numUpDnPort_ValueChanged);
			// 
			// lbPort
			// 
			this.lbPort.AutoSize = true;
			this.lbPort.Location = new System.Drawing.Point(13, 59);
			this.lbPort.Name = "lbPort";
			this.lbPort.Size = new System.Drawing.Size(26, 13);
			this.lbPort.TabIndex = 18;
			this.lbPort.Text = "&Port";
			// 
			// tbServer
			// 
			this.tbServer.Location = new System.Drawing.Point(16, 29);
			this.tbServer.Name = "tbServer";
			this.tbServer.Size = new System.Drawing.Size(307, 20);
			this.tbServer.TabIndex = 17;
			this.tbServer.TextChanged += new System.EventHandler(this.tbServer_TextChanged);
			// 
			// btLicenseInfo
			// 
			this.btLicenseInfo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btLicenseInfo.Location = new System.Drawing.Point(16, 356);
			this.btLicenseInfo.Name = "btLicenseInfo";
			this.btLicenseInfo.Size = new System.Drawing.Size(113, 23);
			this.btLicenseInfo.TabIndex = 16;
			this.btLicenseInfo.Text = "License Info";
			this.btLicenseInfo.UseVisualStyleBackColor = true;
			this.btLicenseInfo.Click += new System.EventHandler(this.btLicenseInfo_Click);
			// 
			// cbSavePassword
			// 
			this.cbSavePassword.Location = new System.Drawing.Point(16, 209);
			this.cbSavePassword.Name = "cbSavePassword";
			this.cbSavePassword.Size = new System.Drawing.Size(120, 33);
			this.cbSavePassword.TabIndex = 9;
			this.cbSavePassword.Text = "S&ave my password";
			this.cbSavePassword.CheckedChanged += new System.EventHandler(this.cbSavePassword_CheckedChanged);
			// 
			// cbDatabase
			// 
			this.cbDatabase.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
						| System.Windows.Forms.AnchorStyles.Right)));
			this.cbDatabase.BackColor = System.Drawing.SystemColors.Window;
			this.cbDatabase.Location = new System.Drawing.Point(16, 263);
			this.cbDatabase.Name = "cbDatabase";
			this.cbDatabase.Size = new System.Drawing.Size(308, 21);
			this.cbDatabase.TabIndex = 11;
			this.cbDatabase.DropDown += new System.EventHandler(this.cbDatabase_DropDown);
			this.cbDatabase.TextChanged += new System.EventHandler(this.cbDatabase_TextChanged);
			// 
			// lbDatabase
			// 
			this.lbDatabase.Location = new System.Drawing.Point(13, 243);
			this.lbDatabase.Name = "lbDatabase";
			this.lbDatabase.Size = new System.Drawing.Size(64, 26);
			this.lbDatabase.TabIndex = 10;
			this.lbDatabase.Text = "&Database:";
			// 
			// lbServer
			// 
			this.lbServer.Location = new System.Drawing.Point(13, 9);
			this.lbServer.Name = "lbServer";
			this.lbServer.Size = new System.Drawing.Size(69, 24);
			this.lbServer.TabIndex = 1;
			this.lbServer.Text = "&Server:";
			// 
			// lbPassword
			// 
			this.lbPassword.AutoSize = true;
			this.lbPassword.Location = new System.Drawing.Point(13, 159);
			this.lbPassword.Name = "lbPassword";
			this.lbPassword.Size = new System.Drawing.Size(56, 13);
			this.lbPassword.TabIndex = 7;
			this.lbPassword.Text = "Pass&word:";
			// 
			// bnTestConnection
			// 
			this.bnTestConnection.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.bnTestConnection.Location = new System.Drawing.Point(210, 356);
			this.bnTestConnection.Name = "bnTestConnection";
			this.bnTestConnection.Size = new System.Drawing.Size(113, 23);
			this.bnTestConnection.TabIndex = 15;
			this.bnTestConnection.Text = "&Test Connection";
			this.bnTestConnection.UseVisualStyleBackColor = true;
			this.bnTestConnection.Click += new System.EventHandler(this.bnTestConnection_Click);
			// 
			// lbUserName
			// 
			this.lbUserName.AutoSize = true;
			this.lbUserName.Location = new System.Drawing.Point(13, 109);
			this.lbUserName.Name = "lbUserName";
			this.lbUserName.Size = new System.Drawing.Size(32, 13);
			this.lbUserName.TabIndex = 5;
			this.lbUserName.Text = "&User:";
			// 
			// tbPassword
			// 
			this.tbPassword.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
						| System.Windows.Forms.AnchorStyles.Right)));
			this.tbPassword.Location = new System.Drawing.Point(16, 179);
			this.tbPassword.Name = "tbPassword";
			this.tbPassword.PasswordChar = '*';
			this.tbPassword.Size = new System.Drawing.Size(308, 20);
			this.tbPassword.TabIndex = 8;
			this.tbPassword.UseSystemPasswordChar = true;
			this.tbPassword.TextChanged += new System.EventHandler(this.tbPassword_TextChanged);
			// 
			// tbUserName
			// 
			this.tbUserName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
						| System.Windows.Forms.AnchorStyles.Right)));
			this.tbUserName.Location = new System.Drawing.Point(16, 129);
			this.tbUserName.Name = "tbUserName";
			this.tbUserName.Size = new System.Drawing.Size(308, 20);
			this.tbUserName.TabIndex = 6;
			this.tbUserName.TextChanged += new System.EventHandler(this.tbUserName_TextChanged);
			// 
			// tbAmazonWebServices
			// 
			this.tbAmazonWebServices.Controls.Add(this.tbS3Bucket);
			this.tbAmazonWebServices.Controls.Add(this.lbS3Bucket);
			this.tbAmazonWebServices.Controls.Add(this.tbAWSSecurityToken);
			this.tbAmazonWebServices.Controls.Add(this.lbAWSSecurityToken);
			this.tbAmazonWebServices.Controls.Add(this.cbS3BucketRegion);
			this.tbAmazonWebServices.Controls.Add(this.tbAWSSecretKey);
			this.tbAmazonWebServices.Controls.Add(this.lbS3BucketRegion);
			this.tbAmazonWebServices.Controls.Add(this.lbAWSSecretKey);
			this.tbAmazonWebServices.Controls.Add(this.lbAWSAccessKeyID);
			this.tbAmazonWebServices.Controls.Add(this.tbAWSAccessKeyID);
			this.tbAmazonWebServices.Location = new System.Drawing.Point(4, 22);
			this.tbAmazonWebServices.Name = "tbAmazonWebServices";
			this.tbAmazonWebServices.Size = new System.Drawing.Size(336, 390);
			this.tbAmazonWebServices.TabIndex = 2;
			this.tbAmazonWebServices.Text = "Amazon Web Services";
			this.tbAmazonWebServices.UseVisualStyleBackColor = true;
			this.tbAmazonWebServices.Enter += new System.EventHandler(this.tpAmazonWebServices_Enter);
			// 
			// tbS3Bucket
			// 
			this.tbS3Bucket.Location = new System.Drawing.Point(16, 231);
			this.tbS3Bucket.Name = "tbS3Bucket";
			this.tbS3Bucket.Size = new System.Drawing.Size(308, 20);
			this.tbS3Bucket.TabIndex = 9;
			this.tbS3Bucket.TextChanged += new System.EventHandler(this.tbS3Bucket_TextChanged);
			// 
			// lbS3Bucket
			// 
			this.lbS3Bucket.AutoSize = true;
			this.lbS3Bucket.Location = new System.Drawing.Point(13, 211);
			this.lbS3Bucket.Name = "lbS3Bucket";
			this.lbS3Bucket.Size = new System.Drawing.Size(72, 13);
			this.lbS3Bucket.TabIndex = 8;
			this.lbS3Bucket.Text = "&Bucket Name";
			// 
			// tbAWSSecurityToken
			// 
			this.tbAWSSecurityToken.Location = new System.Drawing.Point(16, 130);
			this.tbAWSSecurityToken.Name = "tbAWSSecurityToken";
			this.tbAWSSecurityToken.PasswordChar = '*';
			this.tbAWSSecurityToken.Size = new System.Drawing.Size(308, 20);
			this.tbAWSSecurityToken.TabIndex = 7;
			this.tbAWSSecurityToken.UseSystemPasswordChar = true;
			this.tbAWSSecurityToken.TextChanged += new System.EventHandler(this.tbAWSSecurityToken_TextChanged);
			// 
			// lbAWSSecurityToken
			// 
			this.lbAWSSecurityToken.AutoSize = true;
			this.lbAWSSecurityToken.Location = new System.Drawing.Point(16, 110);
			this.lbAWSSecurityToken.Name = "lbAWSSecurityToken";
			this.lbAWSSecurityToken.Size = new System.Drawing.Size(79, 13);
			this.lbAWSSecurityToken.TabIndex = 6;
			this.lbAWSSecurityToken.Text = "Security &Token";
			// 
			// cbS3BucketRegion
			// 
			this.cbS3BucketRegion.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbS3BucketRegion.FormattingEnabled = true;
			this.cbS3BucketRegion.Location = new System.Drawing.Point(16, 180);
			this.cbS3BucketRegion.Name = "cbS3BucketRegion";
			this.cbS3BucketRegion.Size = new System.Drawing.Size(308, 21);
			this.cbS3BucketRegion.TabIndex = 5;
			this.cbS3BucketRegion.SelectedIndexChanged += new System.EventHandler(this.cbS3BucketRegion_SelectedIndexChanged);
			// 
			// tbAWSSecretKey
			// 
			this.tbAWSSecretKey.Location = new System.Drawing.Point(16, 80);
			this.tbAWSSecretKey.Name = "tbAWSSecretKey";
			this.tbAWSSecretKey.PasswordChar = '*';
			this.tbAWSSecretKey.Size = new System.Drawing.Size(308, 20);
			this.tbAWSSecretKey.TabIndex = 4;
			this.tbAWSSecretKey.UseSystemPasswordChar = true;
			this.tbAWSSecretKey.TextChanged += new System.EventHandler(this.tbAWSSecretKey_TextChanged);
			// 
			// lbS3BucketRegion
			// 
			this.lbS3BucketRegion.AutoSize = true;
			this.lbS3BucketRegion.Location = new System.Drawing.Point(13, 160);
			this.lbS3BucketRegion.Name = "lbS3BucketRegion";
			this.lbS3BucketRegion.Size = new System.Drawing.Size(44, 13);
			this.lbS3BucketRegion.TabIndex = 3;
			this.lbS3BucketRegion.Text = "&Region:";
			// 
			// lbAWSSecretKey
			// 
			this.lbAWSSecretKey.AutoSize = true;
			this.lbAWSSecretKey.Location = new System.Drawing.Point(13, 60);
			this.lbAWSSecretKey.Name = "lbAWSSecretKey";
			this.lbAWSSecretKey.Size = new System.Drawing.Size(62, 13);
			this.lbAWSSecretKey.TabIndex = 2;
			this.lbAWSSecretKey.Text = "&Secret Key:";
			// 
			// lbAWSAccessKeyID
			// 
			this.lbAWSAccessKeyID.AutoSize = true;
			this.lbAWSAccessKeyID.Location = new System.Drawing.Point(13, 10);
			this.lbAWSAccessKeyID.Name = "lbAWSAccessKeyID";
			this.lbAWSAccessKeyID.Size = new System.Drawing.Size(80, 13);
			this.lbAWSAccessKeyID.TabIndex = 1;
			this.lbAWSAccessKeyID.Text = "Access Key &ID:";
			// 
			// tbAWSAccessKeyID
			// 
			this.tbAWSAccessKeyID.Location = new System.Drawing.Point(16, 30);
			this.tbAWSAccessKeyID.Name = "tbAWSAccessKeyID";
			this.tbAWSAccessKeyID.PasswordChar = '*';
			this.tbAWSAccessKeyID.Size = new System.Drawing.Size(308, 20);
			this.tbAWSAccessKeyID.TabIndex = 0;
			this.tbAWSAccessKeyID.UseSystemPasswordChar = true;
			this.tbAWSAccessKeyID.TextChanged += new System.EventHandler(this.tbAWSAccessKeyID_TextChanged);
			// 
			// tpAdvanced
			// 
			this.tpAdvanced.Controls.Add(this.pGridConnString);
			this.tpAdvanced.Location = new System.Drawing.Point(4, 22);
			this.tpAdvanced.Name = "tpAdvanced";
			this.tpAdvanced.Padding = new System.Windows.Forms.Padding(3);
			this.tpAdvanced.Size = new System.Drawing.Size(336, 390);
			this.tpAdvanced.TabIndex = 1;
			this.tpAdvanced.Text = "Advanced";
			this.tpAdvanced.UseVisualStyleBackColor = true;
			this.tpAdvanced.Enter += new System.EventHandler(this.tpAdvanced_Enter);
			// 
			// pGridConnString
			// 
			this.pGridConnString.CategoryForeColor = System.Drawing.SystemColors.InactiveCaptionText;
			this.pGridConnString.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pGridConnString.Location = new System.Drawing.Point(3, 3);
			this.pGridConnString.Name = "pGridConnString";
			this.pGridConnString.SelectedObject = this.pnBottom;
			this.pGridConnString.Size = new System.Drawing.Size(330, 384);
			this.pGridConnString.TabIndex = 0;
			// 
			// pnBottom
			// 
			this.pnBottom.Controls.Add(this.bnHelp);
			this.pnBottom.Controls.Add(this.btOk);
			this.pnBottom.Controls.Add(this.btCancel);
			this.pnBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.pnBottom.Location = new System.Drawing.Point(0, 416);
			this.pnBottom.Name = "pnBottom";
			this.pnBottom.Size = new System.Drawing.Size(344, 46);
			this.pnBottom.TabIndex = 7;
			// 
			// bnHelp
			// 
			this.bnHelp.Location = new System.Drawing.Point(12, 11);
			this.bnHelp.Name = "bnHelp";
			this.bnHelp.Size = new System.Drawing.Size(75, 23);
			this.bnHelp.TabIndex = 1;
			this.bnHelp.Text = "Help";
			this.bnHelp.UseVisualStyleBackColor = true;
			// 
			// btOk
			// 
			this.btOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btOk.Location = new System.Drawing.Point(177, 11);
			this.btOk.Name = "btOk";
			this.btOk.Size = new System.Drawing.Size(75, 23);
			this.btOk.TabIndex = 2;
			this.btOk.Text = "OK";
			this.btOk.UseVisualStyleBackColor = true;
			this.btOk.Click += new System.EventHandler(this.btOk_Click);
			// 
			// btCancel
			// 
			this.btCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btCancel.Location = new System.Drawing.Point(258, 11);
			this.btCancel.Name = "btCancel";
			this.btCancel.Size = new System.Drawing.Size(75, 23);
			this.btCancel.TabIndex = 3;
			this.btCancel.Text = "Cancel";
			this.btCancel.UseVisualStyleBackColor = true;
			// 
			// pnMain
			// 
			this.pnMain.Controls.Add(this.tbcMain);
			this.pnMain.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnMain.Location = new System.Drawing.Point(0, 0);
			this.pnMain.Name = "pnMain";
			this.pnMain.Size = new System.Drawing.Size(344, 416);
			this.pnMain.TabIndex = 8;
			// 
			// RedshiftConnectionManagerEditor
			// 
			this.AcceptButton = this.btOk;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btCancel;
			this.ClientSize = new System.Drawing.Size(344, 462);
			this.Controls.Add(this.pnMain);
			this.Controls.Add(this.pnBottom);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "RedshiftConnectionManagerFrom";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Devart Redshift Connection Manager Editor";
			this.tbcMain.ResumeLayout(false);
			this.tpGeneral.ResumeLayout(false);
			this.tpGeneral.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.numUpDnPort)).EndInit();
			this.tbAmazonWebServices.ResumeLayout(false);
			this.tbAmazonWebServices.PerformLayout();
			this.tpAdvanced.ResumeLayout(false);
			this.pnBottom.ResumeLayout(false);
			this.pnMain.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		#endregion

		private TabControl tbcMain;
		private TabPage tpGeneral;
		private TabPage tpAdvanced;
		private PropertyGrid pGridConnString;
		private Panel pnBottom;
		private Button bnHelp;
		private Button btOk;
		private Button btCancel;
		private Panel pnMain;
		private Button btLicenseInfo;
		private Label lbServer;
		private CheckBox cbSavePassword;
		private ComboBox cbDatabase;
		private Label lbDatabase;
		private Label lbPassword;
		private Button bnTestConnection;
		private Label lbUserName;
		private TextBox tbPassword;
		private TextBox tbUserName;
		private Label lbSchema;
		private NumericUpDown numUpDnPort;
		private Label lbPort;
		private TextBox tbServer;
		private ComboBox cbSchema;
		private TabPage tbAmazonWebServices;
		private TextBox tbAWSSecurityToken;
		private Label lbAWSSecurityToken;
		private ComboBox cbS3BucketRegion;
		private TextBox tbAWSSecretKey;
		private Label lbS3BucketRegion;
		private Label lbAWSSecretKey;
		private Label lbAWSAccessKeyID;
		private TextBox tbAWSAccessKeyID;
		private TextBox tbS3Bucket;
		private Label lbS3Bucket;
	}
}
