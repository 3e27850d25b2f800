using Devart.SytaTor.SqlServer;
using Devart.SytaTor.TestSupport;

namespace Devart.SytaTor.TestSupport.SqlServer.UI.Wizards.Pages
{
	partial class InstallSampleDatabaseTargetPage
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
			this.tlpPanel = new System.Windows.Forms.TableLayoutPanel();
			this.cbConnections = new Devart.SytaTor.Controls.DestinationControl();
			this.lbDatabase = new DevExpress.XtraEditors.LabelControl();
			this.teDatabase = new DevExpress.XtraEditors.TextEdit();
			this.errorBox = new Devart.SytaTor.TestSupport.SqlServer.UI.ConnectionErrorBox();
			this.tlpPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.teDatabase)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.teDatabase.Properties)).BeginInit();
			this.SuspendLayout();
			// 
			// tlpPanel
			// 
			this.tlpPanel.AutoSize = true;
			this.tlpPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.tlpPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tlpPanel.Controls.Add(this.cbConnections, 0, 0);
			this.tlpPanel.Controls.Add(this.lbDatabase, 0, 1);
			this.tlpPanel.Controls.Add(this.teDatabase, 0, 2);
			this.tlpPanel.Controls.Add(this.errorBox, 0, 3);
			this.tlpPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tlpPanel.Location = new System.Drawing.Point(8, 8);
			this.tlpPanel.Margin = new System.Windows.Forms.Padding(0);
			this.tlpPanel.Name = "tlpPanel";
			this.tlpPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpPanel.Size = new System.Drawing.Size(472, 159);
			this.tlpPanel.TabIndex = 1;
			// 
			// cbConnections
			// 
			this.cbConnections.AutoHeight = true;
			this.cbConnections.AutoSize = true;
			this.cbConnections.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.cbConnections.Dock = System.Windows.Forms.DockStyle.Fill;
			this.cbConnections.Font = new System.Drawing.Font("Tahoma", 8.25F);
			this.cbConnections.Location = new System.Drawing.Point(0, 0);
			this.cbConnections.Margin = new System.Windows.Forms.Padding(0);
			this.cbConnections.Name = "cbConnections";
			this.cbConnections.ScaleControls = true;
			this.cbConnections.ShowConnectionButtons = false;
			this.cbConnections.ShowServerVersion = true;
			this.cbConnections.Size = new System.Drawing.Size(472, 58);
			this.cbConnections.TabIndex = 0;
			this.cbConnections.UseCustomActiveControlTracking = false;
			this.cbConnections.PropertyChanged += new System.EventHandler<Devart.Shell.PropertyChangedEventArgs<Devart.SytaTor.DestinationProperty>>(this.cbConnections_PropertyChanged);
			// 
			// lbDatabase
			// 
			this.lbDatabase.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lbDatabase.Location = new System.Drawing.Point(0, 66);
			this.lbDatabase.Margin = new System.Windows.Forms.Padding(0, 8, 0, 0);
			this.lbDatabase.Name = "lbDatabase";
			this.lbDatabase.Size = new System.Drawing.Size(53, 13);
			this.lbDatabase.TabIndex = 1;
			this.lbDatabase.Text = "Database: ";
			// 
			// teDatabase
			// 
			this.teDatabase.Dock = System.Windows.Forms.DockStyle.Fill;
			this.teDatabase.EditValue = "tSQLt_Example";
			this.teDatabase.Location = new System.Drawing.Point(0, 83);
			this.teDatabase.Margin = new System.Windows.Forms.Padding(0, 4, 0, 0);
			this.teDatabase.Name = "teDatabase";
			this.teDatabase.Size = new System.Drawing.Size(472, 20);
			this.teDatabase.TabIndex = 2;
			this.teDatabase.TextChanged += new System.EventHandler(this.teDatabase_TextChanged);
			// 
			// errorBox
			// 
			this.errorBox.AutoSize = true;
			this.errorBox.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.errorBox.DestinationControl = this.cbConnections;
			this.errorBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.errorBox.IsSupported = false;
			this.errorBox.Location = new System.Drawing.Point(3, 106);
			this.errorBox.Name = "errorBox";
			this.errorBox.Size = new System.Drawing.Size(466, 50);
			this.errorBox.TabIndex = 0;
			this.errorBox.Visible = false;
			// 
			// InstallSampleDatabaseTargetPage
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoSize = true;
			this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.Controls.Add(this.tlpPanel);
			this.Location = new System.Drawing.Point(0, 0);
			this.Name = "InstallSampleDatabaseTargetPage";
			this.Padding = new System.Windows.Forms.Padding(8);
			this.Size = new System.Drawing.Size(488, 175);
			this.tlpPanel.ResumeLayout(false);
			this.tlpPanel.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.teDatabase.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.teDatabase)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

        #endregion

        private DevExpress.XtraEditors.TextEdit teDatabase;
        private DevExpress.XtraEditors.LabelControl lbDatabase;
        private System.Windows.Forms.TableLayoutPanel tlpPanel;
        private Devart.SytaTor.Controls.DestinationControl cbConnections;
        private ConnectionErrorBox errorBox;

        private void CreateControlDynamicInfo()
        {
            lbDatabase.Text = TestSupportRes.InstallSampleDatabaseTargetPage_lbDatabase_Text;
        }        
	}
}
