namespace Devart.Shell.Wizards
{
	partial class MainSettingsPage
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
			this.rbExport = new DevExpress.XtraEditors.CheckEdit();
			this.rbImport = new DevExpress.XtraEditors.CheckEdit();
			this.rbReset = new DevExpress.XtraEditors.CheckEdit();
			this.lbExportDescription = new DevExpress.XtraEditors.LabelControl();
			this.lbImportDescription = new DevExpress.XtraEditors.LabelControl();
			this.lbResetDescription = new DevExpress.XtraEditors.LabelControl();
			this.tlpLayout = new System.Windows.Forms.TableLayoutPanel();
			((System.ComponentModel.ISupportInitialize)(this.rbExport.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rbExport)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rbImport.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rbImport)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rbReset.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rbReset)).BeginInit();
			this.tlpLayout.SuspendLayout();
			this.SuspendLayout();
			// 
			// rbExport
			// 
			this.rbExport.Checked = true;
			this.rbExport.Location = new System.Drawing.Point(0, 0);
			this.rbExport.Margin = new System.Windows.Forms.Padding(0, 0, 0, 4);
			this.rbExport.Name = "rbExport";
			this.rbExport.Properties.AutoWidth = true;
			this.rbExport.Properties.Caption = "&Export selected environment settings";
			this.rbExport.Properties.CheckStyle = DevExpress.XtraEditors.Controls.CheckStyles.Radio;
			this.rbExport.Properties.RadioGroupIndex = 0;
			this.rbExport.Size = new System.Drawing.Size(201, 19);
			this.rbExport.TabIndex = 2;
			this.rbExport.TabStop = false;
			// 
			// rbImport
			// 
			this.rbImport.Location = new System.Drawing.Point(0, 65);
			this.rbImport.Margin = new System.Windows.Forms.Padding(0, 0, 0, 4);
			this.rbImport.Name = "rbImport";
			this.rbImport.Properties.AutoWidth = true;
			this.rbImport.Properties.Caption = "&Import selected environment settings";
			this.rbImport.Properties.CheckStyle = DevExpress.XtraEditors.Controls.CheckStyles.Radio;
			this.rbImport.Properties.RadioGroupIndex = 0;
			this.rbImport.Size = new System.Drawing.Size(201, 19);
			this.rbImport.TabIndex = 3;
			this.rbImport.TabStop = false;
			// 
			// rbReset
			// 
			this.rbReset.Location = new System.Drawing.Point(0, 117);
			this.rbReset.Margin = new System.Windows.Forms.Padding(0);
			this.rbReset.Name = "rbReset";
			this.rbReset.Properties.AutoWidth = true;
			this.rbReset.Properties.Caption = "&Reset all settings";
			this.rbReset.Properties.CheckStyle = DevExpress.XtraEditors.Controls.CheckStyles.Radio;
			this.rbReset.Properties.RadioGroupIndex = 0;
			this.rbReset.Size = new System.Drawing.Size(104, 19);
			this.rbReset.TabIndex = 4;
			this.rbReset.TabStop = false;
			// 
			// lbExportDescription
			// 
			this.lbExportDescription.AutoSize = true;
			this.lbExportDescription.Margin = new System.Windows.Forms.Padding(20, 0, 0, 16);
			this.lbExportDescription.Name = "lbExportDescription";
			this.lbExportDescription.Size = new System.Drawing.Size(365, 13);
			this.lbExportDescription.TabIndex = 5;
			this.lbExportDescription.Text = "Settings will be saved out to a file so they can later be imported at any time.";
			// 
			// lbImportDescription
			// 
			this.lbImportDescription.AutoSize = true;
			this.lbImportDescription.Margin = new System.Windows.Forms.Padding(20, 0, 0, 16);
			this.lbImportDescription.Name = "lbImportDescription";
			this.lbImportDescription.Size = new System.Drawing.Size(365, 13);
			this.lbImportDescription.TabIndex = 6;
			this.lbImportDescription.Text = "Import settings from a file to apply them to the environment.";
			// 
			// lbResetDescription
			// 
			this.lbResetDescription.AutoSize = true;
			this.lbResetDescription.Margin = new System.Windows.Forms.Padding(20, 0, 0, 0);
			this.lbResetDescription.Name = "lbResetDescription";
			this.lbResetDescription.Size = new System.Drawing.Size(365, 13);
			this.lbResetDescription.TabIndex = 7;
			this.lbResetDescription.Text = "Reset all environment settings to one of the default collections of settings.";
			// 
			// tlpLayout
			// 
			this.tlpLayout.ColumnCount = 1;
			this.tlpLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tlpLayout.Controls.Add(this.rbExport, 0, 0);
			this.tlpLayout.Controls.Add(this.lbResetDescription, 0, 5);
			this.tlpLayout.Controls.Add(this.lbExportDescription, 0, 1);
			this.tlpLayout.Controls.Add(this.rbReset, 0, 4);
			this.tlpLayout.Controls.Add(this.lbImportDescription, 0, 3);
			this.tlpLayout.Controls.Add(this.rbImport, 0, 2);
			this.tlpLayout.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tlpLayout.Name = "tlpLayout";
			this.tlpLayout.RowCount = 6;
			this.tlpLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpLayout.TabIndex = 8;
			// 
			// MainSettingsPage
			// 
			this.AutoSize = true;
			this.Controls.Add(this.tlpLayout);
			this.Location = new System.Drawing.Point(0, 0);
			this.Name = "MainSettingsPage";
			this.Padding = new System.Windows.Forms.Padding(55, 42, 50, 42);
			this.Size = new System.Drawing.Size(494, 263);
			((System.ComponentModel.ISupportInitialize)(this.rbExport.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rbExport)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rbImport.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rbImport)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rbReset.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rbReset)).EndInit();
			this.tlpLayout.ResumeLayout(false);
			this.tlpLayout.PerformLayout();
			this.ResumeLayout(false);

		}

		#endregion

		private DevExpress.XtraEditors.CheckEdit rbExport;
		private DevExpress.XtraEditors.CheckEdit rbImport;
		private DevExpress.XtraEditors.CheckEdit rbReset;
		private DevExpress.XtraEditors.LabelControl lbExportDescription;
		private DevExpress.XtraEditors.LabelControl lbImportDescription;
		private DevExpress.XtraEditors.LabelControl lbResetDescription;
		private System.Windows.Forms.TableLayoutPanel tlpLayout;
	}
}
