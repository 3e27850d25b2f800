namespace Devart.Shell.Wizards
{
	partial class SaveSettingsPage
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

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lbDescription = new DevExpress.XtraEditors.LabelControl();
			this.lbFileNameDescription = new DevExpress.XtraEditors.LabelControl();
			this.lbPathDescription = new DevExpress.XtraEditors.LabelControl();
			this.rbSave = new DevExpress.XtraEditors.CheckEdit();
			this.tbFileName = new DevExpress.XtraEditors.TextEdit();
			this.tbPath = new DevExpress.XtraEditors.TextEdit();
			this.rbDontSave = new DevExpress.XtraEditors.CheckEdit();
			this.btnBrowse = new DevExpress.XtraEditors.SimpleButton();
			this.tlpLayout = new System.Windows.Forms.TableLayoutPanel();
			((System.ComponentModel.ISupportInitialize)(this.rbSave.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rbSave)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rbDontSave.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rbDontSave)).BeginInit();
			this.tlpLayout.SuspendLayout();
			this.SuspendLayout();
			// 
			// lbDescription
			// 
			this.lbDescription.AutoSize = true;
			this.tlpLayout.SetColumnSpan(this.lbDescription, 2);
			this.lbDescription.Location = new System.Drawing.Point(0, 0);
			this.lbDescription.Margin = new System.Windows.Forms.Padding(0, 0, 0, 16);
			this.lbDescription.Name = "lbDescription";
			this.lbDescription.Size = new System.Drawing.Size(370, 13);
			this.lbDescription.TabIndex = 7;
			this.lbDescription.Text = "Would you like to save your current settings before importing new settings?";
			// 
			// lbFileNameDescription
			// 
			this.lbFileNameDescription.AutoSize = true;
			this.lbFileNameDescription.Location = new System.Drawing.Point(20, 56);
			this.lbFileNameDescription.Margin = new System.Windows.Forms.Padding(20, 0, 0, 4);
			this.lbFileNameDescription.Name = "lbFileNameDescription";
			this.lbFileNameDescription.Size = new System.Drawing.Size(96, 13);
			this.lbFileNameDescription.TabIndex = 2;
			this.lbFileNameDescription.Text = "Settings file &name:";
			// 
			// lbPathDescription
			// 
			this.lbPathDescription.AutoSize = true;
			this.lbPathDescription.Location = new System.Drawing.Point(20, 102);
			this.lbPathDescription.Margin = new System.Windows.Forms.Padding(20, 0, 0, 4);
			this.lbPathDescription.Name = "lbPathDescription";
			this.lbPathDescription.Size = new System.Drawing.Size(172, 13);
			this.lbPathDescription.TabIndex = 4;
			this.lbPathDescription.Text = "Store my settings in this &directory:";
			// 
			// rbSave
			// 
			this.rbSave.Location = new System.Drawing.Point(0, 29);
			this.rbSave.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
			this.rbSave.Name = "rbSave";
			this.rbSave.Properties.AutoWidth = true;
			this.rbSave.Properties.Caption = "Yes, &save my current settings";
			this.rbSave.Properties.CheckStyle = DevExpress.XtraEditors.Controls.CheckStyles.Radio;
			this.rbSave.Properties.RadioGroupIndex = 0;
			this.rbSave.Size = new System.Drawing.Size(165, 19);
			this.rbSave.TabIndex = 0;
			this.rbSave.TabStop = false;
			// 
			// tbFileName
			// 
			this.tbFileName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.tbFileName.Location = new System.Drawing.Point(20, 73);
			this.tbFileName.Margin = new System.Windows.Forms.Padding(20, 0, 0, 8);
			this.tbFileName.Name = "tbFileName";
			this.tbFileName.Size = new System.Drawing.Size(405, 21);
			this.tbFileName.TabIndex = 3;
			// 
			// tbPath
			// 
			this.tbPath.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.tbPath.Location = new System.Drawing.Point(20, 120);
			this.tbPath.Margin = new System.Windows.Forms.Padding(20, 0, 0, 0);
			this.tbPath.Name = "tbPath";
			this.tbPath.Size = new System.Drawing.Size(405, 21);
			this.tbPath.TabIndex = 5;
			// 
			// rbDontSave
			// 
			this.rbDontSave.Location = new System.Drawing.Point(0, 158);
			this.rbDontSave.Margin = new System.Windows.Forms.Padding(0, 16, 0, 0);
			this.rbDontSave.Name = "rbDontSave";
			this.rbDontSave.Properties.AutoWidth = true;
			this.rbDontSave.Properties.Caption = "No, just import new settings, over&writing my current settings";
			this.rbDontSave.Properties.CheckStyle = DevExpress.XtraEditors.Controls.CheckStyles.Radio;
			this.rbDontSave.Properties.RadioGroupIndex = 0;
			this.rbDontSave.Size = new System.Drawing.Size(314, 19);
			this.rbDontSave.TabIndex = 1;
			this.rbDontSave.TabStop = false;
			// 
			// btnBrowse
			// 
			this.btnBrowse.Location = new System.Drawing.Point(429, 119);
			this.btnBrowse.Margin = new System.Windows.Forms.Padding(4, 0, 0, 0);
			this.btnBrowse.Name = "btnBrowse";
			this.btnBrowse.Size = new System.Drawing.Size(75, 23);
			this.btnBrowse.TabIndex = 6;
			this.btnBrowse.Text = "B&rowse ...";
			// 
			// tlpLayout
			// 
			this.tlpLayout.ColumnCount = 2;
			this.tlpLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tlpLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tlpLayout.Controls.Add(this.lbDescription, 0, 0);
			this.tlpLayout.Controls.Add(this.rbDontSave, 0, 6);
			this.tlpLayout.Controls.Add(this.btnBrowse, 1, 5);
			this.tlpLayout.Controls.Add(this.rbSave, 0, 1);
			this.tlpLayout.Controls.Add(this.lbFileNameDescription, 0, 2);
			this.tlpLayout.Controls.Add(this.tbPath, 0, 5);
			this.tlpLayout.Controls.Add(this.tbFileName, 0, 3);
			this.tlpLayout.Controls.Add(this.lbPathDescription, 0, 4);
			this.tlpLayout.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tlpLayout.Location = new System.Drawing.Point(32, 32);
			this.tlpLayout.Name = "tlpLayout";
			this.tlpLayout.RowCount = 7;
			this.tlpLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpLayout.Size = new System.Drawing.Size(504, 279);
			this.tlpLayout.TabIndex = 8;
			// 
			// SaveSettingsPage
			// 
			this.Controls.Add(this.tlpLayout);
			this.Location = new System.Drawing.Point(0, 0);
			this.Name = "SaveSettingsPage";
			this.Padding = new System.Windows.Forms.Padding(32);
			this.Size = new System.Drawing.Size(568, 343);
			((System.ComponentModel.ISupportInitialize)(this.rbSave.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rbSave)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rbDontSave.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rbDontSave)).EndInit();
			this.tlpLayout.ResumeLayout(false);
			this.tlpLayout.PerformLayout();
			this.ResumeLayout(false);

		}

		#endregion

		private DevExpress.XtraEditors.LabelControl lbDescription;
		private DevExpress.XtraEditors.LabelControl lbFileNameDescription;
		private DevExpress.XtraEditors.LabelControl lbPathDescription;
		private DevExpress.XtraEditors.CheckEdit rbSave;
		private DevExpress.XtraEditors.TextEdit tbFileName;
		private DevExpress.XtraEditors.TextEdit tbPath;
		private DevExpress.XtraEditors.CheckEdit rbDontSave;
		private DevExpress.XtraEditors.SimpleButton btnBrowse;
		private System.Windows.Forms.TableLayoutPanel tlpLayout;
	}
}
